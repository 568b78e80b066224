/*
 * Exposes the cloud file API and events that iCloudExample uses, yet every operation here returns
 * a fixed result. Init, availability, readiness and all file operations report false, and the file
 * list is empty. The events are declared for subscribers but never raised in this class. The state
 * and sync fields are never assigned, so they keep their default values.
 */
using UnityEngine;
using IEnumerator = System.Collections.IEnumerator;

using System;
using System.Collections;
using System.Collections.Generic;

namespace DRAVATRO
{
    public class iCloudManager : Singleton<iCloudManager>
    {
        private iCloud.ResolveConflictCB   mo_ConflictCallback;
        /// <summary>
        /// Because this is never assigned in this class, GetCurrentState returns the enum's default
        /// value.
        /// </summary>
        private iCloud.CloudState   mo_CurrentCloudState;
        /// <summary>
        /// This stays false, so IsSynching never blocks iCloudExample's FILE_UPDATE reload.
        /// </summary>
        private bool                mb_Syching;

        // public event handlers
        public event iCloud.CloudSyncState      mo_CloudSyncEvent;          // any sync event
        public event iCloud.CloudStateChangedCB mo_CloudStateChangeEvent;   // cloud state changes (NO_NETWORK, DISABLED, etc)
        public event iCloud.CloudFileIOCB       mo_CloudFileIOEvent;        // file IO operations (loading, saving, success, failures)

        // =======================================================================
        // initialization
        // -----------------------------------------------------------------------
        public bool Init( iCloud.ResolveConflictCB ao_ConflictCB)
        {
                if (ao_ConflictCB == null)
                {
                        // A null callback is rejected here, but a valid one also gets false below,
                        // so the result cannot tell the two cases apart; iCloudExample ignores it.
                        UnityEngine.Debug.LogError("ERROR: iCloudManager callbacks must not be null");
                        return false;
                }

                return false;
        }

        public bool IsiCloudAvailable()
        {
                return false;
        }

        public bool IsReady()
        {
                return false;
        }

        public string[] GetFileList()
        {
            // This is an empty array rather than null, so callers can loop over the result without
            // a null check.
            String[] returnValue = new String[0];

            return returnValue;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }

        // =======================================================================
        // file operations
        // -----------------------------------------------------------------------
        public bool SaveFile(string ao_Filename)
        {
            // iCloudExample ignores this result and relies on file IO events instead.
            return false;
        }

        // -----------------------------------------------------------------------
        public bool LoadFile(string ao_Filename)
        {
            return false;
        }

        // -----------------------------------------------------------------------
        public bool DeleteFile(string ao_Filename)
        {
            return false;
        }

        // -----------------------------------------------------------------------
        public bool SyncFiles()
        {
            return false;
        }

        public iCloud.CloudState GetCurrentState()
        {
            return mo_CurrentCloudState;
        }

        public bool IsFileOnCloud(string ao_Filename)
        {
            // Because this always returns false, iCloudExample's END handler takes the branch that
            // writes a new local file.
            return false;
        }

        public bool IsSynching()
        {
            return mb_Syching;
        }

        // =======================================================================
        // NATIVE CODE CALLBACKS
        // -----------------------------------------------------------------------
        // Called when iCloud sync is finished, and the initial file list is ready
        // "mo_CloudSyncEvent" event can be used when any sync event occurres, including
        // the finish of sync itself (see iCloudExample.cs for reference)
        private void CloudSynced(string ao_JSONString)
        {
        }

        // -----------------------------------------------------------------------
        // Called when files that are either IN cloud or OUT cloud change state
        // "mo_CloudSyncEvent" event can be used when any sync event occurres, including
        // per-file events such as FILE_UPDATE (see iCloudExample.cs for reference)
        private void FileStateChangedFromCloud(string ao_JSONString)
        {
        }

        // -----------------------------------------------------------------------
        private void CloudStateChanged(string ao_JSONString)
        {
        }

        // -----------------------------------------------------------------------
        // Called when a conflict between two files happens.
        // (see iCloudExample.cs for reference on how to apply custom conflict resolves)
        private void Conflict(string ao_JSONString)
        {

        }

        // -----------------------------------------------------------------------
        private void FileIO(string ao_JSONString)
        {
        }
    }
}
