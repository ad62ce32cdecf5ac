/*
 * Plain serializable record holding a scene name, display name and editor-only flag.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[System.Serializable]
public class City
{
    public string SceneName;
    public string DisplayName;
    public bool EditorOnly;


}
