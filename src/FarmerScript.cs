/*
 * Moves this object along x by m_offX every frame at y 0, z -1. Once x reaches -3 or 3, it toggles
 * m_reverge, multiplies the step by it and flips the rotation's y component.
 */
using UnityEngine;

public class FarmerScript : MonoBehaviour
{
    private Vector3 m_posVec;
    private float m_offX = -0.01f;
    private int m_reverge = 1;
    
    void Start()
    {
        m_posVec = new Vector3(m_offX * m_reverge,0,-1);
    }

    void Update()
    {
        m_posVec.x += m_offX;
        transform.position = m_posVec;
        if (m_posVec.x <= -3 || m_posVec.x >= 3)
        {
            m_reverge *= -1;
            m_offX *= m_reverge;
            transform.rotation = new Quaternion(transform.rotation.x, transform.rotation.y * m_reverge, transform.rotation.z, transform.rotation.w);
        }
    }
}
