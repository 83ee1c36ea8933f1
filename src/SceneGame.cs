/*
 * Game scene component whose Start and Update do nothing.
 */
using UnityEngine;

public class SceneGame : MonoBehaviour
{

    void Start()
    {
    }

    void Update()
    {
    }

}
