/*
 * Runs an overridable WorkThread on a new thread and lets the main thread poll Update, which calls
 * OnFinished on the polling thread once the work has ended.
 */
using System.Threading;

public class Threading
{
    private object m_Handle = new object();
    private bool m_IsDone = false;
    private Thread m_Thread = null;

    /// <summary>
    /// Read and written under m_Handle because the worker thread sets it and the polling thread
    /// reads it.
    /// </summary>
    public bool IsDone
    {
        get
        {
            bool tmp;
            lock (m_Handle)
            {
                tmp = m_IsDone;
            }
            return tmp;
        }
        set
        {
            lock (m_Handle)
            {
                m_IsDone = value;
            }
        }
    }

    public virtual void Start()
    {
        m_IsDone = false;
        m_Thread = new Thread(Run);
        m_Thread.Start();
    }

    public virtual void Abort()
    {
        m_Thread.Abort();
        m_Thread = null;
    }

    protected virtual void WorkThread()
    {

    }

    protected virtual void OnFinished()
    {

    }

    /// <summary>
    /// Once the work is done, every call runs OnFinished again and returns true.
    /// </summary>
    public virtual bool Update()
    {
        if (IsDone)
        {
            OnFinished();
            return true;
        }
        return false;
    }

    private void Run()
    {
        WorkThread();
        IsDone = true;
    }
}
