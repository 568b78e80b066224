///-----------------------------------------------
/// Example on how to use iOS native code Singleton
///-----------------------------------------------
using UnityEngine;
using IEnumerator = System.Collections.IEnumerator;

using System;
using System.Collections;
using System.Collections.Generic;
using CM = System.Collections.Generic;
using System.IO;

using DRAVATRO;

namespace DRAVATRO
{
    /// <summary>
    /// Test driver for iCloudManager. After the initial sync ends, it either loads test.dat from
    /// the cloud or writes a new one holding a random number, and it shows that number in a UI Text
    /// once the file exists locally.
    /// </summary>
    public class iCloudExample : Singleton<iCloudExample>
    {
        private bool mb_TouchTestEnabled = false;

        /// <summary>
        /// This stays null until SetOutputText is called, and until then ShowOutput only logs the
        /// file content.
        /// </summary>
        private UnityEngine.UI.Text   m_TextCtrl;

        System.Random       mo_TestRand         = new System.Random();
        /// <summary>
        /// This stays empty until the END sync event, and ShowOutput does nothing while it is
        /// empty.
        /// </summary>
        String              mo_CloudFilename    = System.String.Empty;
        /// <summary>
        /// Holds the name announced by FILE_WILLDOWNLOAD. While it is set, the END handler waits
        /// for that download instead of writing a new file. CloudFileIOEvent clears it when an IO
        /// event arrives for a matching path.
        /// </summary>
        String              mo_IncomingFile     = System.String.Empty;
        
        // -----------------------------------------------------------------------
        void Start()
        {
            // The handlers are attached before Init, so anything the manager raises during
            // initialization reaches them.
            UnityEngine.Debug.Log("==> Start testing iCloud example <==");

            // setup event callbacks
            iCloudManager.Instance.mo_CloudSyncEvent        += CloudSyncEvents;
            iCloudManager.Instance.mo_CloudStateChangeEvent += CloudState;
            iCloudManager.Instance.mo_CloudFileIOEvent      += CloudFileIOEvent;
            
            // initialize the iCloud system
            iCloudManager.Instance.Init(ResolveConflict);
        }

        // =======================================================================
        // iCloudManager Callbacks
        // -----------------------------------------------------------------------
        void CloudSyncEvents(iCloud.SyncEvent ao_Event, string ao_Info)
        {
            UnityEngine.Debug.Log("==> iCloudExample.CloudSyncEvents(): event: " + ao_Event + " (" + ao_Info + ")");

            /////////
            // Also, these events might be useful for these:
            //  + iCloud.SyncEvent.FILE_ADD
            //  + iCloud.SyncEvent.FILE_REMOVED
            if (ao_Event == iCloud.SyncEvent.END)
            {
                // Once the initial synchronization finished, we can create a test file.
                // if the incoming file is NOT empty, we wait until it is downloaded to modify the file

                Debug.Log("==> iCloudExample.CloudSyncEvents(): Finished synching.. launching file IO test");
                mo_CloudFilename = Application.persistentDataPath + "/test.dat";

                // If previous test file exists, erase it
                if (System.IO.File.Exists(mo_CloudFilename))
                {
                    UnityEngine.Debug.Log("==> iCloudExample.CloudSyncEvents(): Erasing last test file...");
                    // Deleting the local copy means the file shown later comes either from a cloud
                    // load or from the new write below.
                    System.IO.File.Delete(mo_CloudFilename);
                }

                if (Singleton<iCloudManager>.Instance.IsFileOnCloud(mo_CloudFilename))
                {
                    // The display is refreshed later, when CloudFileIOEvent sees LOAD_SUCCESS for
                    // this path.
                    Singleton<iCloudManager>.Instance.LoadFile(mo_CloudFilename);
                } 
                else
                {
                    // If there is nothing coming on cloud, create a simple file and a random number on it then save it
                    if (String.IsNullOrEmpty(mo_IncomingFile))
                    {
                        // Next(1000000) yields a value from 0 to 999999.
                        int o_RandResult = mo_TestRand.Next(1000000);
                        UnityEngine.Debug.Log("==> iCloudExample.CloudSyncEvents(): New file: random = " + o_RandResult);
                        // The text must start with "Random number = " because ShowOutput cuts that
                        // prefix off: "Random number = 4217" is displayed as 4217.
                        System.IO.File.WriteAllText(mo_CloudFilename, "Random number = " + o_RandResult);
                        Singleton<iCloudManager>.Instance.SaveFile(mo_CloudFilename);

                        mb_TouchTestEnabled = true;
                        ShowOutput();
                    } 
                    else
                    {
                        UnityEngine.Debug.Log("==> iCloudExample.CloudSyncEvents(): Will wait for incoming file = " + mo_IncomingFile);
                    }
                }
            }
            else
            {
                // An update that arrives while the manager reports a sync in progress is not
                // reloaded here.
                if (ao_Event == iCloud.SyncEvent.FILE_UPDATE && !Singleton<iCloudManager>.Instance.IsSynching())
                {
                    UnityEngine.Debug.Log("==> iCloudExample.CloudSyncEvents(): Received update from iCloud");
                    Singleton<iCloudManager>.Instance.LoadFile(mo_CloudFilename);
                } 
                else
                {
                    if (ao_Event == iCloud.SyncEvent.FILE_WILLDOWNLOAD)
                    {
                        UnityEngine.Debug.Log("==> iCloudExample.CloudSyncEvents(): Incoming file: " + ao_Info);
                        mo_IncomingFile = ao_Info;
                    }
                    else if (ao_Event == iCloud.SyncEvent.FILE_CONFLICT_RESOLVED)
                    {
                        UnityEngine.Debug.Log("==> iCloudExample.CloudSyncEvents(): Reload resolved file...");
                        Singleton<iCloudManager>.Instance.LoadFile(mo_CloudFilename);
                    }
                }
            }
        }

        // -----------------------------------------------------------------------
        void CloudFileIOEvent(iCloud.IOEvent ao_Event, string ao_Filename, string ao_Info)
        {
            // IO events for any other file are ignored.
            if (ao_Filename == mo_CloudFilename)
            {
                UnityEngine.Debug.Log("==> iCloudExample.CloudFileIOEvent(): " + ao_Event + " (" + ao_Info + ")");
                // Only an exact match with the full path clears the pending name, so
                // FILE_WILLDOWNLOAD must report the same path form as mo_CloudFilename.
                if (mo_IncomingFile == mo_CloudFilename)
                {
                    UnityEngine.Debug.Log("==> iCloudExample.CloudFileIOEvent(): will clean incoming filename string");
                    mo_IncomingFile = String.Empty;
                }

                // Failures and save events are only logged; only a successful load refreshes the
                // display.
                if (ao_Event == iCloud.IOEvent.LOAD_SUCCESS)
                {
                    mb_TouchTestEnabled = true;
                    ShowOutput();
                }
            }
        }

        // -----------------------------------------------------------------------
        void CloudState(iCloud.CloudState ao_NewState)
        {
            UnityEngine.Debug.Log("==> iCloudExample.CloudState(): iCloud state changed: " + ao_NewState);
        }

        // -----------------------------------------------------------------------
        iCloud.ConflictResolve ResolveConflict(String ao_Filename, String ao_LocalFilename, String ao_CloudFilename, iCloud.ConflictAction ao_ConflictAction)
        {
            // Both files are read whole, so a missing one makes ReadAllText throw out of this
            // callback. The conflict action is never consulted, and the cloud copy always wins.
            UnityEngine.Debug.Log("==> iCloudExample.ResolveConflict(): iCloud conflict with '" + ao_Filename + "'");
            // read both local and iCloud file and log it
            String o_LocalString = System.IO.File.ReadAllText(ao_LocalFilename);
            String o_CloudString = System.IO.File.ReadAllText(ao_CloudFilename);
            UnityEngine.Debug.Log("==> iCloudExample.ResolveConflict(): Local: " + o_LocalString + "\nCloud: " + o_CloudString);

            // force using the cloud version
            return iCloud.ConflictResolve.TAKE_ICLOUD;
        }

        // =======================================================================
        // GUI update
        // -----------------------------------------------------------------------
        public void SetOutputText(UnityEngine.UI.Text ao_TextCtrl)
        {
            m_TextCtrl = ao_TextCtrl;
            // This refreshes at once, so a control attached after the file already exists shows
            // its number.
            ShowOutput();
        }

        // -----------------------------------------------------------------------
        void ShowOutput()
        {
            // read sample file and log its content
            if (!String.IsNullOrEmpty(mo_CloudFilename) && System.IO.File.Exists(mo_CloudFilename))
            {
                String o_TestString = System.IO.File.ReadAllText(mo_CloudFilename);
                UnityEngine.Debug.Log("==> iCloudExample.ShowOutput(): File content: " + o_TestString);
                
                // update in-game display
                if (m_TextCtrl != null)
                {
                    // Text shorter than the prefix makes Substring throw, but a file written by
                    // this class always has the prefix.
                    m_TextCtrl.text = o_TestString.Substring("Random number = ".Length);
                }
            }

        }
    }
}
