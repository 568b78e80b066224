/*
 * Returns a pooled piece to the PoolManager m_ReturnIn seconds after PoolOnStart stamps its timer,
 * or immediately on any collision. A piece started at 10 s returns at 11.5 s by default, and a
 * timer of -1 means no return is pending.
 */
using UnityEngine;
using DRAVATRO;

public class ClothesRigidbody : MonoBehaviour 
{
    public float m_ReturnIn = 1.5f;
    float m_Timer = -1;

    private void PoolOnStart()
    {
        m_Timer = Time.time;
    }

    private void PoolOnDestroy()
    {
        m_Timer = -1;
        MeshFilter MF = GetComponent< MeshFilter >();
        // Destroys the mesh assigned to the MeshFilter along with the piece.
        Object.Destroy( MF.sharedMesh );
    }

    private void OnDestroy()
    {
        m_Timer = -1;
    }

    void Update()
    {
        if( m_Timer != -1 && Time.time - m_Timer >= m_ReturnIn )
        {
            Singleton< PoolManager >.Instance.PoolObject( gameObject );
            m_Timer = -1;
        }
    }

    private void ForcePoolObject()
    {
        Singleton< PoolManager >.Instance.PoolObject( gameObject );
        m_Timer = -1;
    }

    private void OnCollisionEnter( Collision i_Collision )
    {
        ForcePoolObject();
    }
}
