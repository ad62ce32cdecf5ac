/*
 * As soon as this object wakes, loads the scene named LevelName, which replaces the current scene.
 */
using UnityEngine;

public class LoadSceneOnActivate : MonoBehaviour
{
    public string LevelName;

    void Awake()
    {
        Application.LoadLevel(LevelName);
    }
}
