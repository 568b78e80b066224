#if UNITY_EDITOR
using UnityEditor;
#endif
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;
using DRAVATRO.MiniJSON;

namespace DRAVATRO.ApplicationSetting
{
    [Serializable]
    public class BundleInfo : ISerializable
    {
        public string m_BundleName;
        public string m_BundleID;
        public string m_ProjectNumber;
        public string m_MarketID;

        public string m_Version;
        public string m_BuildVersion;
        public string m_SVNVersion;

        public string m_MainServerURL;
        public string m_CustomURL;

        public Platform m_Platform;
        public PlatformType m_PlatformType;
        public int m_TargetFrameRate;

        #region Initializers

        public BundleInfo() // Le constructeur par defaut
        {
            m_BundleName = string.Empty;
            m_BundleID = string.Empty;
            m_ProjectNumber = string.Empty;

            m_Version = string.Empty;
            m_BuildVersion = string.Empty;
            m_SVNVersion = string.Empty;

            m_MainServerURL = string.Empty;

            m_Platform = Platform.Platform_Last;
            m_PlatformType = PlatformType.Type_Last;

            m_TargetFrameRate = 60;

            m_CustomURL = string.Empty;
        }

        public BundleInfo( SerializationInfo ao_Info, StreamingContext ao_Context )
        {
            if( ao_Info == null )
            {
                throw new ArgumentNullException( "ao_Info" );
            }

            m_BundleName = ao_Info.GetString( "BundleName" );
            m_BundleID = ao_Info.GetString( "BundleID" );
            m_ProjectNumber = ao_Info.GetString( "ProjectNumber" );

            m_Platform = (Platform)System.Enum.Parse( typeof( Platform ), ao_Info.GetString( "Platform" ) );
            m_PlatformType = (PlatformType)System.Enum.Parse( typeof( PlatformType ), ao_Info.GetString( "PlatformType" ) );

            m_MarketID = ao_Info.GetString( "MarketID" );

            m_Version = ao_Info.GetString( "Version" );
            m_BuildVersion = ao_Info.GetString( "BuildVersion" );
            m_SVNVersion = ao_Info.GetString( "SVNVersion" );

            m_MainServerURL = ao_Info.GetString( "MainServerURL" );

            m_TargetFrameRate = ao_Info.GetInt32( "TargetFrameRate" );

            m_CustomURL = ao_Info.GetString( "CustomURL" );
        }

        void ISerializable.GetObjectData( SerializationInfo ao_Info, StreamingContext ao_Context )
        {
            if( ao_Info == null )
            {
                throw new ArgumentNullException( "ao_Info" );
            }

            ao_Info.AddValue( "BundleName", m_BundleName );
            ao_Info.AddValue( "BundleID", m_BundleID );
            ao_Info.AddValue( "ProjectNumber", m_ProjectNumber );
            ao_Info.AddValue( "Platform", m_Platform.ToString() );
            ao_Info.AddValue( "PlatformType", m_PlatformType.ToString() );
            ao_Info.AddValue( "MarketID", m_MarketID );

            ao_Info.AddValue( "Version", m_Version );
            ao_Info.AddValue( "BuildVersion", m_BuildVersion );
            ao_Info.AddValue( "SVNVersion", m_SVNVersion );

            ao_Info.AddValue( "MainServerURL", m_MainServerURL );

            ao_Info.AddValue( "TargetFrameRate", m_TargetFrameRate );

            ao_Info.AddValue( "CustomURL", m_CustomURL );
        }
        #endregion

        public void ReadData( TextAsset ao_SrcData ) // Deserialisation
        {
            var lo_Data = Json.Deserialize( ao_SrcData.text ) as Dictionary<string, object>;
            if( lo_Data != null )
            {
                try
                {
                    m_BundleName = lo_Data[ "BundleName" ] as string;
                    m_BundleID = lo_Data[ "BundleID" ] as string;
                    m_ProjectNumber = lo_Data[ "ProjectNumber" ] as string;

                    m_Platform = (Platform)System.Enum.Parse( typeof( Platform ), lo_Data[ "Platform" ] as string );
                    m_PlatformType = (PlatformType)System.Enum.Parse( typeof( PlatformType ), lo_Data[ "PlatformType" ] as string );
                    m_MarketID = lo_Data[ "MarketID" ] as string;

                    m_Version = lo_Data[ "Version" ] as string;
                    m_BuildVersion = lo_Data[ "BuildVersion" ] as string;
                    m_SVNVersion = lo_Data[ "SVNVersion" ] as string;

                    m_MainServerURL = lo_Data[ "MainServerURL" ] as string;

                    m_TargetFrameRate = (int)(long)lo_Data[ "TargetFrameRate" ];

                    m_CustomURL = lo_Data[ "CustomURL" ] as string;
                }
                catch( System.Exception e )
                {
                    Debug.LogError( "ERROR: Error while deserializing BundleInfo data: " + e.Message );
                    Debug.LogError( "ERROR: " + e.StackTrace );
                }
            }
            else
            {
                Debug.LogError( "ERROR: Failed to deserialize JSON data for BundleInfo" );
            }
        }

        public string SaveData() // Serialisation
        {
            var Data = new Dictionary<string, object>();

            Data.Add( "BundleName", m_BundleName );
            Data.Add( "BundleID", m_BundleID );
            Data.Add( "ProjectNumber", m_ProjectNumber );

            Data.Add( "Platform", m_Platform.ToString() );
            Data.Add( "PlatformType", m_PlatformType.ToString() );
            Data.Add( "MarketID", m_MarketID );

            Data.Add( "Version", m_Version );
            Data.Add( "BuildVersion", m_BuildVersion );
            Data.Add( "SVNVersion", m_SVNVersion );

            Data.Add( "MainServerURL", m_MainServerURL );

            Data.Add( "TargetFrameRate", (long)m_TargetFrameRate );

            Data.Add( "CustomURL", m_CustomURL );

            return Json.Serialize( Data );
        }
    }
}
