/*
 * Toggles the KDFDebug object when the device's vertical acceleration jumps by more than 1 between
 * two frames, and keeps itself across scene loads.
 */
using UnityEngine;

public class DebugScript : MonoBehaviour {
    public GameObject KDFDebug;
    float old_y;
    float new_y;
    float max_y;
    float min_y;
    float d_y;
    static DebugScript m_instance;
    void Awake()
    {
        
    }
	// Use this for initialization
	void Start () {
        DontDestroyOnLoad(gameObject);
	}
	
	// Update is called once per frame
	void Update () {
        new_y = Input.acceleration.y;
        // For example, readings 0.2 then 1.4 give 1.2 and toggle; falling readings never do.
        d_y = new_y - old_y;
        old_y = new_y;
        //避免频繁晃动手机导致菜单关了又开
        if (d_y > 1.0f)
        {
            KDFDebug.SetActive(!KDFDebug.activeSelf);
        }

	}

    public static DebugScript Instance
    {
        get
        {
            return m_instance;
        }
    }
}
