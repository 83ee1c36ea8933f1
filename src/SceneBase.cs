/*
 * Base scene component deriving from UnitySceneSingleton. Its Unity Start and Update calls forward
 * to virtual hooks that derived scenes can override.
 */
using UnityEngine;

/// <summary>
/// 后续模块可扩展由此派生
/// </summary>
public class SceneBase : UnitySceneSingleton<SceneBase>
{
	
	private void Start()
	{
		ChildStart();
	}
	
	private void Update()
	{
		ChildUpdate();
	}
	
	
	public void Init()
	{
	}
	
	
	#region 非继承类不必关注
	protected virtual void ChildStart()
	{
		return;
	}
	
	protected virtual void ChildUpdate()
	{
		return;
	}
	#endregion
}
