using UnityEngine;
using System.Collections;

public class SwitchCloudScript : MonoBehaviour
{
    private Animator m_animator;
    private Task m_hideTask;

    // Use this for initialization
    void Start()
    {
        // Kept across scene loads so the cloud can cover the switch between scenes.
        DontDestroyOnLoad(gameObject);
    }

    internal void Play(CloudTag tag)
    {
        m_animator = transform.GetComponent<Animator>();
        if (tag == CloudTag.Open)
        {
            // Opening hides the cloud after 1 s, which should be long enough for the open
            // animation.
            m_hideTask = new Task(HideCloudTask(tag), true);
        }
        else
        {
            // A hide still pending from an earlier Open must not uncover this one.
            if (m_hideTask != null)
            {
                m_hideTask.Stop();
            }
            gameObject.SetActive(true);
        }
        // Animator states must have the same names as the CloudTag values.
        m_animator.Play(tag.ToString());
    }

    private IEnumerator HideCloudTask(CloudTag tag)
    {
        yield return new WaitForSeconds(1);
        gameObject.SetActive(false);
    }

	// Update is called once per frame
	void Update () {
	
	}
}
