using UnityEngine;

public class Lv1_GDeviceRotate : MonoBehaviour
{
    private Transform m_Tr;

    // Use this for initialization
    void Start()
    {
        m_Tr = transform;
    }

    // Update is called once per frame
    void Update()
    {
        m_Tr.Rotate( Vector3.up, 180 * Time.deltaTime );
    }
} // class Lv1_GDeviceRotate
