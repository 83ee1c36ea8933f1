/*
 * Main menu scene component built on SceneBase, with empty Start and Update.
 */
using UnityEngine;

public class SceneMainMenu : SceneBase
{

    void Start()
    {
    }

    void Update()
    {
    }

}
