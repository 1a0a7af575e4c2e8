/*
 * Loads a named scene after Time seconds, or earlier while the mouse button or the chosen key is
 * held. SelectScene loads a scene named by the caller.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SwitchScene : MonoBehaviour
{
    public string SceneName;
    public float Time;
    public bool OnClick;
    public KeyCode OnKey;

    // Use this for initialization
    void Start()
    {
        // Inside this class, Time names the float field rather than UnityEngine.Time.
        Invoke("ChangeScene", Time);
    }

    // Update is called once per frame
    void Update()
    {
        if (OnClick)
            if (Input.GetMouseButton(0))
                ChangeScene();
        if(OnKey != KeyCode.None)
            if (Input.GetKey(OnKey))
                ChangeScene();
    }

    public void ChangeScene()
    {
        SceneManager.LoadScene(SceneName);
    }


    public void SelectScene(string SceneName)
    {
        SceneManager.LoadScene(SceneName);
    }
}
