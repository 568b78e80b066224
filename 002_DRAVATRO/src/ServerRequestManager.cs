/*
 * Queues server requests and sends them one at a time over WWW, oldest first. SendRequest builds
 * each body up front. Byte arrays found under binary_part keys are pulled out of the request
 * object, optionally encrypted and written first, and reference names take their place in the JSON
 * that follows. Update polls every m_CheckTime seconds and starts SendRequestRoutine only when
 * nothing is in flight, as tracked by m_SendingRequest. The routine decodes the reply, cuts out
 * any returned binary parts, puts them back into the data block and calls the request's callback.
 * On a transport or decode failure, Retry leaves the request at the head of m_PendingRequestList
 * so it is sent again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;


/// <summary>
/// A singleton kept across scene loads, so the pending list survives scene changes.
/// </summary>
public class ServerRequestManager : DRAVATRO.Singleton<ServerRequestManager>
{    
#region Public    
        
#region DELEGATE   
    /// <summary>
    /// Les fonctions pour les callback
    /// [in] resultCode : SUCCESS ou ERROR ou ERROR suivi d'autres infos...
    /// [in] requestData : la réponse en Dictionary
    /// </summary>   
    public delegate void RequestCallback(int ai_RequestResultCode, Dictionary<string, object> ao_RequestData);
    
    /// <summary>
    /// Les fonctions pour les callback avec données additionnelles
    /// [in] resultCode : SUCCESS ou ERROR ou ERROR suivi d'autres infos...
    /// [in] requestData : la réponse en Dictionary
    /// [in] userData : données additionnelles
    /// </summary>      
    public delegate void RequestCallbackWithUserData(int ai_RequestResultCode, Dictionary<string, object> ao_RequestData, object ao_UserData);
#endregion
   
#region CONSTANT
    /// <summary>
    /// Callbacks receive the server's result value as is, and ERROR when the reply has no result
    /// field.
    /// </summary>
    public static readonly int SUCCESS = 1;
    public static readonly int ERROR = -1;
    public const uint CLT_ERROR_NO_NET_ACCESS               = 0x00010000;    // No internet access - Code erreur différent du serveur, commence donc en 0x10000 un peu à part du reste
	public static readonly uint CLT_ERROR_WEB_EXCEPTION				= 0x00030000;
	public static readonly uint CLT_ERROR_JSONDECODE_ERROR			= 0x00040000;	// Décodage JSON impossible
	public static readonly uint CLT_ERROR_NO_ERROR_ID_FROM_SVR 		= 0x70010000;	// pas d'entrée error_id depuis le serveur
	public static readonly uint CLT_ERROR_NO_ERROR_BLOCK_FROM_SVR 	= 0x70020000;	// pas de bloc data depuis le serveur
	public const uint CLT_ERROR_SERVER_TIMEOUT           = 0x00020000;    // Le serveur n'a retourné aucune réponse - Code erreur différent du serveur 	
	
	// Errors 1-199 : noms d'erreurs sur le serveur
	public static readonly uint SVR_ERROR_NO_USER			 	= 32;			// pas d'user en argument (requête hors connexion)
	public static readonly uint SVR_ERROR_SESSION_WRONG			= 41;			// session non reconnue ou expirée
	public static readonly uint SVR_ERROR_INVALID_REQUEST 		= 64;			// la requête de l'action ne correspond pas au mode d'envoi binaire de la requête
	public static readonly uint SVR_ERROR_INVALID_DATA			= 65;			// mauvaise donnée dans la requête
	/// <summary>
	/// Equals uint.MaxValue, which is also Retry's default error id.
	/// </summary>
	public static readonly uint SVR_ERROR_DEFAULT_ERROR			= 4294967295;	// Default value before the request have reach the server
    
	/// <summary>
	/// Compared with error_id in the reply's data block; a larger value makes the routine retry
	/// instead of calling back.
	/// </summary>
	private static readonly uint SVR_ERROR_RETRY_ID = 1000000;			// Used locally, retry more than 'SVR_ERROR_RETRY_ID' times the request

	// Clefs communs du retour serveur
	public static readonly string KEY_ERROR_ID				   = "error_id";
	public static readonly string KEY_ERROR_INFO               = "error_info";
	
	/// <summary>
	/// Callers put a byte[] under this key to have it sent as a binary part; in replies, any key
	/// starting with it is checked for a reference.
	/// </summary>
	public static readonly string KEY_BIN_PART = "binary_part";
	/// <summary>
	/// Reference names are this prefix plus a four-digit index, for example binaryref_0000,
	/// binaryref_0001.
	/// </summary>
	private static readonly string KEY_BIN_REF = "binaryref_";

#endregion
#endregion
	
#region PROTECTED
	/// <summary>
	/// One queued request with its prebuilt body; it stays in m_PendingRequestList until its reply
	/// is handled or the queue cap drops it.
	/// </summary>
	private class RequestInfo
	{		
		public string m_Action;           /// Action visée dans la requête (pour callback)
		public string m_Address;		///Serveur appelé pour la requête
		public RequestCallback m_Callback;/// Fonction appelée dans le callback
		public RequestCallbackWithUserData m_CallbackWithUserData;/// Fonction appelée dans le callback
		public object m_CallbackUserData;  /// Données additionnelles à passer en callback

        /// <summary>
        /// Full HTTP body: the binary parts first, encrypted or raw, then the UTF-8 JSON text.
        /// </summary>
        public byte[] m_RequestConvertedData;
        /// <summary>
        /// Byte count of the binary parts at the start of the body; when non-zero it is sent as the
        /// binary query parameter, marking where the JSON begins.
        /// </summary>
        public long m_RequestBinaryDataLength;
		public bool m_DecryptResponse = false;

		/// <summary>
		/// Chooses how the reply is read: length-prefixed JSON followed by binary parts, or plain
		/// JSON text.
		/// </summary>
		public bool m_BinaryMode;
		
		public RequestInfo()
		{
            m_Action = string.Empty;
		    m_Address = string.Empty;
            m_Callback = null;
            m_CallbackWithUserData = null;
            m_CallbackUserData = null;
            m_RequestConvertedData = null;
		    m_RequestBinaryDataLength = 0L;
			m_DecryptResponse = false;
			m_BinaryMode = false;
		}
		
		public bool HasCallback()
		{
			return (m_Callback != null || m_CallbackWithUserData != null);
		}
		
		/// <summary>
		/// Only one callback is invoked, and m_Callback takes precedence; with neither set, the
		/// result is discarded.
		/// </summary>
		public void Callback(int ai_ResultCode, Dictionary<string, object> ao_RequestData)
		{
			if(m_Callback != null)
			{
				m_Callback(ai_ResultCode, ao_RequestData);
			}
			else if(m_CallbackWithUserData != null)
			{
				m_CallbackWithUserData(ai_ResultCode, ao_RequestData, m_CallbackUserData);
			}
		}
	}

	/// <summary>
	/// Seconds between queue checks, so a failing request is resent at most about once per
	/// interval.
	/// </summary>
	[SerializeField] private float m_CheckTime = 1.0f;
	/// <summary>
	/// Queue cap; adding past it drops the oldest entry.
	/// </summary>
	[SerializeField] private int m_MaxUnsentDataBuffer = 100;

	private string m_DeviceID = string.Empty;

	/// <summary>
	/// Accumulates frame time and is reset at every check, whether or not a send starts.
	/// </summary>
	private float m_CheckTimer;
	
	// Liste des données non traitées, on prend toujours la première du tableau et on la retire quand elle est traitée
	// On peut compter la taille de cette liste comme un nombre d'opérations en cours/non résolue
	private List<RequestInfo> m_PendingRequestList = new List<RequestInfo>();

	/// <summary>
	/// The WWW in flight; it is disposed and cleared on success and on every Retry path.
	/// </summary>
	private WWW m_CurrentWebRequest;
	/// <summary>
	/// True from the start of a send until its reply is handled or Retry runs, which keeps at most
	/// one request in flight.
	/// </summary>
	private bool m_SendingRequest;
	private string m_ServerAddress = "http://m.studio.example/rampage/main.php";
	
#region Monobehaviour
	public override void Awake()
	{
		m_DontDestroyOnLoad = true;
		base.Awake();
	}

	private void Start()
	{
		// Fills the cached device id early; SendRequest also calls GetDeviceID when building a
		// request.
		GetDeviceID();
	}
	
	/// Envoi des données en cours
	public void Update()
	{
		m_CheckTimer += UnityEngine.Time.deltaTime;
		// With the default 1.0, a newly queued request waits up to a second before it is sent.
		if(m_CheckTimer >= m_CheckTime)
		{
			if(!m_SendingRequest && m_PendingRequestList.Count > 0)
			{
				// Started by name, so the method must keep the name SendRequestRoutine.
				StartCoroutine("SendRequestRoutine");
			}
			
			m_CheckTimer = 0.0f;
		}
	}
	#endregion
	
#region Pair public - protected
	public bool IsNetAccessible
	{
		get
		{	// IP 0.0.0.0 and 127.0.0.1 are returned when the host is not connected to a network (wifi or wire)
			string ls_IP = UnityEngine.Network.player.ipAddress;
			return !(ls_IP == "127.0.0.1" || ls_IP == "0.0.0.0");
		}		
	}

	public string ServerAddress
	{
		get
		{
			return m_ServerAddress;
		}
	}

	/// <summary>
	/// Caches the id on the first call: the MatrixManager serial on SUCCESS, otherwise "0". Later
	/// calls return the cache, and SetDeviceID replaces it.
	/// </summary>
	public string GetDeviceID()
	{
		if (string.IsNullOrEmpty(m_DeviceID))
        {
            int serialNumber = 0;
            MatrixManager.MatrixError matErr = MatrixManager.Instance.GetSerial(ref serialNumber);

            if (matErr == MatrixManager.MatrixError.MATRIX_NO_ERROR)
            {
                m_DeviceID = serialNumber.ToString();
            }
            else
            {
                m_DeviceID = "0";
            }
        }
		
		return m_DeviceID;
	}

    public void SetDeviceID(string deviceID)
    {
        m_DeviceID = deviceID;
    }
#endregion
	
#region Pair public interface - private
	
	/// <summary>
	/// Queues through the other overload with no plain callback, then attaches the user-data
	/// callback to the entry just added. That entry is still last even if the cap removed the head.
	/// </summary>
	public bool SendRequest(string ao_Action, object ao_Request, string ao_Address, RequestCallbackWithUserData ao_Callback, object ao_CallbackUserData = null, bool ab_BinaryMode = true, bool ab_EncryptRequest = true, bool ab_DecryptResponse = true)
	{
		if(SendRequest(ao_Action, ao_Request, ao_Address, (RequestCallback)null, ab_BinaryMode, ab_EncryptRequest, ab_DecryptResponse))
		{
			RequestInfo loRequestToConfigure = m_PendingRequestList[m_PendingRequestList.Count - 1];
			loRequestToConfigure.m_CallbackWithUserData = ao_Callback;
			loRequestToConfigure.m_CallbackUserData = ao_CallbackUserData;

            Debug.Log("Success");
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Serialises the request now, so later changes to ao_Request are not sent. ExtractBinaryParts
	/// does alter ao_Request itself, replacing its byte[] values with reference strings.
	/// </summary>
	public bool SendRequest(string ao_Action, object ao_Request, string ao_Address, RequestCallback ao_Callback, bool ab_BinaryMode = true, bool ab_EncryptRequest = true, bool ab_DecryptResponse = true)
	{
		RequestInfo loRequestInfo = new RequestInfo();
		loRequestInfo.m_Action = ao_Action;
		loRequestInfo.m_Callback = ao_Callback;
		loRequestInfo.m_Address = ao_Address;
		loRequestInfo.m_DecryptResponse = ab_DecryptResponse;
		loRequestInfo.m_BinaryMode = ab_BinaryMode;

		if(!loRequestInfo.m_Address.EndsWith(".php"))
		{	if(!loRequestInfo.m_Address.EndsWith("/"))
			{	loRequestInfo.m_Address += "/";	}
			loRequestInfo.m_Address += "main.php";
		}
		if(!loRequestInfo.m_Address.StartsWith("http"))
		{	loRequestInfo.m_Address = "http://" + loRequestInfo.m_Address;	}
		
		List<byte[]> loBufferList = new List<byte[]>();
		List<string> loBufferNameList = new List<string>();
		if(ab_BinaryMode)
		{
			// Must run before Serialize so the JSON holds reference names instead of byte arrays,
			// and so the part order matches the objs list written below.
			ExtractBinaryParts(ao_Request, ref loBufferList, ref loBufferNameList);
		}
		string json = DRAVATRO.MiniJSON.Json.Serialize(ao_Request);	// On convertit ici pour n'avoir qu'un seul json
		// A null request serialises to "null" and is sent as an empty JSON string instead.
		if(string.IsNullOrEmpty(json) || json.Equals("null")) 
		{ 	json = "\"\"";	}
		
		string lsToSend = string.Empty;
		// The request= prefix is used only for a pure JSON body; with binary parts, the body
		// starts with raw bytes and the JSON follows them.
		if(loBufferList.Count == 0)
		{	lsToSend = "request=";	}
		lsToSend += "{\"action\":\"" + ao_Action + "\", \"device_id\":\"" + GetDeviceID() + "\", \"data\":" + json;
		
		using (MemoryStream lMemoryStream = new MemoryStream())
		{
			if(loBufferList.Count > 0)
			{	lsToSend += ",\"objs\":[";	}
			
			string separator = string.Empty;
			for (int i = 0; i < loBufferList.Count; ++i)
			{
				// slen is measured after writing, so with encryption on it is the encrypted size,
				// not the original length.
				long storedPositionInStream = lMemoryStream.Length;
				// let's check if the data need to be encrypted
				if (ab_EncryptRequest)
				{
					using (MemoryStream lDataStream = new MemoryStream(loBufferList[i]))
					{
						DataTransform.Encrypt(lDataStream, lMemoryStream);
					}
				}
				else
				{
					lMemoryStream.Write(loBufferList[i], 0, loBufferList[i].Length);
				}

				// Example: two parts that come out 16 and 32 bytes long give objs
				// [{binaryref_0000, slen 16}, {binaryref_0001, slen 32}] and a binary length of
				// 48.
				lsToSend += separator + "{\"name\":\"" + loBufferNameList[i] + "\",\"slen\":\"" + (lMemoryStream.Length - storedPositionInStream) + "\"}";
				separator = ",";
			}
			// Read before the JSON is appended, so it counts only binary bytes.
			loRequestInfo.m_RequestBinaryDataLength = lMemoryStream.Length;
			
			if (loBufferList.Count > 0)
			{	lsToSend += "]";	}
		
			lsToSend += "}";
			
			// The JSON text follows all binary parts in the same stream.
			byte[] lba_Data = System.Text.Encoding.UTF8.GetBytes(lsToSend);
			lMemoryStream.Write(lba_Data, 0, lba_Data.Length);
			
			loRequestInfo.m_RequestConvertedData = lMemoryStream.ToArray();
		}
		
		// When the queue exceeds m_MaxUnsentDataBuffer, the oldest request is dropped, even if it
		// was never answered.
		m_PendingRequestList.Add(loRequestInfo);
		
		// limit the number of data sent with the possibility to interrupt the first sent 
		if(m_PendingRequestList.Count > m_MaxUnsentDataBuffer)
		{	m_PendingRequestList.RemoveAt(0); }
		
		return true;
	}

	
	/// <summary>
	///	replaces the binary data "binary_part" in the request (that are stored in the array),
	/// returns the byte buffer for each one
	/// </summary>
	/// <param name="ao_Data">data to check</param>
	/// <param name="ao_BinaryDataList">list of data</param>
	private void ExtractBinaryParts(object ao_Data, ref List<byte[]> ao_BinaryDataList, ref List<string> ao_BinaryDataNameList)
	{
		// Walks lists and dictionaries depth first and leaves other values alone. Parts are
		// gathered in the order found, so each name's index equals its part's position.
		if(ao_Data is IList) // is data is a List, look at the element
		{
			// fetch each list for binary part
			IList loList = (IList)ao_Data;
			for (int i = 0; i < loList.Count; ++i)
			{
				ExtractBinaryParts(loList[i], ref ao_BinaryDataList, ref ao_BinaryDataNameList);
			}
		}
		else if(ao_Data is IDictionary) // is data is a Dictionary, look at the element
		{
			IDictionary loDict = (IDictionary)ao_Data;

			bool data = false;
			// The scan restarts after each replacement because the dictionary cannot change while
			// its keys are enumerated. The replaced value is a string, so the same key does not
			// match again and the loop ends.
			do
			{
				data = false;
				foreach(object loKey in loDict.Keys)
				{
					if(loKey is string)
					{
						string lsKey = (string)loKey;
						if(lsKey.Equals(KEY_BIN_PART))
						{
							object loNext = loDict[loKey];
							if(loNext is byte[])
							{
								ao_BinaryDataList.Add((byte[])loNext);
								// The index is the count before adding, so the third part found
								// gets binaryref_0002.
								string lsRef = KEY_BIN_REF+ao_BinaryDataNameList.Count.ToString("D4");
								ao_BinaryDataNameList.Add(lsRef);
								loDict.Remove(loKey);
								loDict.Add(loKey, lsRef);
								data = true;
								break;
							}
						}
					}
				}
			}while(data);

			// fetch each keys for binary part
			foreach(object loKey in loDict.Keys)
			{
				// Runs after the replacements, so dictionaries and lists nested inside this one
				// are handled too.
				ExtractBinaryParts(loDict[loKey], ref ao_BinaryDataList, ref ao_BinaryDataNameList);
			}
		}
	}

    /// <summary>
    ///	puts back the binary data "binary_part" in the response from the referenced buffers
    /// </summary>
    /// <param name="ao_Data">data to check</param>
    /// <param name="ao_BinaryDataList">list of data</param>
    private void RestoreBinaryParts(object ao_Data, List<byte[]> ao_BinaryDataList, List<string> ao_BinaryDataNameList)
	{
		// Reverse of ExtractBinaryParts for replies: a value under a key starting with binary_part
		// that carries the reference prefix is replaced by its matching buffer, and the key
		// becomes exactly binary_part unless that key is already present.
		if(ao_Data is IList) // is data is a List, look at the element
		{
			IList loList = (IList)ao_Data;
			for (int i = 0; i < loList.Count; ++i)
			{
				RestoreBinaryParts(loList[i], ao_BinaryDataList, ao_BinaryDataNameList);
			}
		}
		else if(ao_Data is IDictionary) // is data is a Dictionary, look at the element
		{
			IDictionary loDict = (IDictionary)ao_Data;

			bool data = false;
			do
			{
                data = false;
                foreach(object loKey in loDict.Keys)
				{
					if(loKey is string)
					{
						string lsKey = (string)loKey;
						if(lsKey.StartsWith(KEY_BIN_PART))
						{
							object loNext = loDict[loKey];
							if(loNext is string)
							{
								string lsRef = (string)loNext;
								if(lsRef.StartsWith(KEY_BIN_REF))
								{
									// Strips the prefix and compares the rest with the names read
									// from the reply's objs list.
									lsRef = lsRef.Substring(KEY_BIN_REF.Length);
									for (int i = 0; i < ao_BinaryDataNameList.Count; ++i)
									{
										if(ao_BinaryDataNameList[i].Equals(lsRef))
										{
											loDict.Remove(loKey);
											loDict.Add(loDict.Contains(KEY_BIN_PART) ? loKey : KEY_BIN_PART, ao_BinaryDataList[i]);
											data = true;
											// Matched entries are removed from both lists, which
											// keeps them aligned and uses each buffer once.
											ao_BinaryDataList.RemoveAt(i);
											ao_BinaryDataNameList.RemoveAt(i);
											break;
										}
									}
									if(data)
                                    {   break;  }
								}
							}
						}
					}
				}
			}while(data);

			// fetch each keys for binary part
			foreach(object loKey in loDict.Keys)
			{
				RestoreBinaryParts(loDict[loKey], ao_BinaryDataList, ao_BinaryDataNameList);
			}
		}
	}
	
	/// <summary>
	/// Big-endian on every platform: 1 becomes 00 00 00 01.
	/// </summary>
	public static byte[] Int32ToByteArray(int ao_Int32)
	{
		byte [] buff = System.BitConverter.GetBytes((int)ao_Int32);
		if(System.BitConverter.IsLittleEndian)
		{
			System.Array.Reverse(buff);
		}
		return buff;
	}
	
	/// <summary>
	/// Reads a big-endian int from at least four bytes. The array is reversed in place for the
	/// conversion and then reversed back, so the caller's bytes end up unchanged.
	/// </summary>
	private int ByteArrayToInt32(byte[] ao_Bytes)
	{
		if(System.BitConverter.IsLittleEndian)
		{
			System.Array.Reverse(ao_Bytes);
		}		
		int li_NbBytes = System.BitConverter.ToInt32(ao_Bytes, 0);
		if(System.BitConverter.IsLittleEndian)
		{
			System.Array.Reverse(ao_Bytes);
		}		
		return li_NbBytes;
	}
#endregion
#region Pair private coroutine - network
	// Envoi les prochaines données dans la liste
	/// If the request fails, it stays first in the list and is sent again at the next check
	private IEnumerator SendRequestRoutine()
	{
		// Il n'y a rien a faire, on sort avant le retour du serveur
		if(m_PendingRequestList.Count == 0) 
        {   yield break; }
	
		m_SendingRequest = true;
		
		// Envoi les requêtes au serveur dans l'ordre du tableau (tout simple)
		RequestInfo oRequest = m_PendingRequestList[0];
		
		// Créée l'adresse complete
		string oFullAddress = oRequest.m_Address;
		// Example: a body with 48 bytes of binary parts is posted to the address with ?binary=48
		// appended.
		if(oRequest.m_RequestBinaryDataLength > 0)
		{
			oFullAddress += "?binary="+oRequest.m_RequestBinaryDataLength.ToString();
		}
        // Supplying a body makes WWW send a POST.
        m_CurrentWebRequest = new WWW(oFullAddress, oRequest.m_RequestConvertedData);

		// Waits the return from WWW.
		yield return m_CurrentWebRequest;

		if(!m_CurrentWebRequest.isDone)
        {
            Debug.Log("Super Pouet!");
        }

		try
		{
			// Any non-empty WWW error leads to the retry branch at the end.
			bool lb_Ok = string.IsNullOrEmpty(m_CurrentWebRequest.error);

			// Si la web request à fonctionné
			if(lb_Ok)
			{
				int li_StreamPos = -1;
				List<byte[]> oBufferList = null;
				List<string> oBufferNameList = null;
				Dictionary<string, object> dataDictionary = null;
				// A binary reply is a 4-byte big-endian JSON length, the JSON, then the parts back
				// to back. A header of 00 00 00 20 means 32 bytes of JSON, with parts starting at
				// offset 36.
				if(oRequest.m_BinaryMode)
				{
					using(MemoryStream ls_Stream = new MemoryStream(m_CurrentWebRequest.bytes))
					{
						byte[] ab_Size = new byte[4];
						ls_Stream.Read(ab_Size, 0, ab_Size.Length);
						int li_Size = ByteArrayToInt32(ab_Size);
						// A negative length, or one past the end, leaves dataDictionary null,
						// which is retried as a decode error. li_StreamPos then stays -1, so no
						// parts are read.
						if(li_Size >= 0 && li_Size <= ls_Stream.Length - ls_Stream.Position)
						{
							byte[] ab_Content = new byte[li_Size];
							ls_Stream.Read(ab_Content, 0, ab_Content.Length);
							dataDictionary = (Dictionary<string,object>)DRAVATRO.MiniJSON.Json.Deserialize(System.Text.Encoding.UTF8.GetString(ab_Content));
							li_StreamPos = (int)ls_Stream.Position;
						}
					}
				}
				else
				{
					dataDictionary = (Dictionary<string,object>)DRAVATRO.MiniJSON.Json.Deserialize(m_CurrentWebRequest.text);
				}
				
				// Null from Deserialize means the JSON could not be parsed; the request stays
				// queued and is resent.
				if(dataDictionary == null)
				{
					Retry(CLT_ERROR_JSONDECODE_ERROR, "Failed to decode server JSON response");
					ReleaseCurrentWebRequest();
					yield break;
				}
				
				// Handle binary parts
				if(dataDictionary.ContainsKey("objs") && li_StreamPos != -1)
				{
					int liStart = li_StreamPos;
					byte[] loResponseBytes = m_CurrentWebRequest.bytes;
					List<object> loObjs = (List<object>)dataDictionary["objs"];
					
					oBufferList = new List<byte[]>();
					oBufferNameList = new List<string>();
					loObjs.ForEach(delegate(object ao_Object)
						{
							Dictionary<string, object> loChunk = (Dictionary<string, object>)ao_Object;
							oBufferNameList.Add((string)loChunk["name"]);
							
							int liSize = int.Parse((string)loChunk["slen"]);
							// A bad size throws, and the outer catch logs it and drops the request
							// without a callback.
							if(liSize < 0 || liStart < 0 || liSize > loResponseBytes.Length - liStart)
							{
								throw new System.FormatException("Invalid binary part size: " + liSize);
							}
							byte[] lo_Buffer = new byte[liSize];
							System.Array.Copy(loResponseBytes, liStart, lo_Buffer, 0, liSize);
							oBufferList.Add(lo_Buffer);
							liStart += liSize;
						}
					);
					
					dataDictionary.Remove("objs");
				}
				
				// manage the error codes
				int li_ErrorID = ERROR;
				// A missing or non-object data entry becomes an empty dictionary, so callbacks
				// never receive null here.
				Dictionary<string, object> loData = dataDictionary.ContainsKey("data") && dataDictionary["data"] != null && dataDictionary["data"] is Dictionary<string, object> ?
								(Dictionary<string, object>)dataDictionary["data"]:
								new Dictionary<string, object>();
		
				// MiniJSON yields long for integer numbers and double for others, so both are cast
				// to int; a missing result keeps ERROR.
				if(dataDictionary.ContainsKey("result"))
				{
					object loError = dataDictionary["result"];
					if(loError is long)
					{	li_ErrorID = (int)(long)loError;	}
					else
					{	li_ErrorID = (int)(double)loError;	}
				}
				
				// If the error from the server is that we exceed the number of localy allowed retry
				if(loData.ContainsKey(KEY_ERROR_ID) && loData[KEY_ERROR_ID].ResultToInt() > SVR_ERROR_RETRY_ID)
				{
					// Leaves the request queued for resending and skips the callback.
					Retry(SVR_ERROR_RETRY_ID, "Reached maximum retry count");
					ReleaseCurrentWebRequest();
					yield break;
				}
				
				// Set only when the reply had objs and a valid length prefix.
				if(oBufferList != null && oBufferNameList != null)
				{
					// integrate back the binaries where they are supposed to be
					if (oRequest.m_DecryptResponse)
					{
						// Each part is decrypted on its own, just as SendRequest encrypts each
						// part separately.
						for (int i = 0; i < oBufferList.Count; ++i)
						{
							using (MemoryStream lDataStream = new MemoryStream(oBufferList[i]))
							using (MemoryStream lOutStream = new MemoryStream())
							{
								DataTransform.Decrypt(lDataStream, lOutStream);
								oBufferList[i] = lOutStream.ToArray();
							}
						}
					}
					
					// Runs after decryption, so the restored values are the decrypted bytes.
					RestoreBinaryParts(loData, oBufferList, oBufferNameList);
				}
				
				if(oRequest.HasCallback())
				{				
					// A throwing callback is only logged, so the request is still removed and the
					// queue keeps moving.
					try
					{
						oRequest.Callback(li_ErrorID, loData);
					}
					catch(System.Exception ex)
					{
						UnityEngine.Debug.LogError("Exception catched during Server Request callback: " + ex.Message);
					}
				}
			}
			// sinon setup des valeurs pour retry 
			else
			{	
				// Transport failure: the request stays at index 0 and is resent on the next check.
				Retry(CLT_ERROR_NO_NET_ACCESS, "Host server not found: " + m_CurrentWebRequest.error);
				
				ReleaseCurrentWebRequest();
				yield break;
			}
		}
		catch(System.Exception ex)
		{
			// Any other exception while decoding ends here and falls through to the removal below,
			// so that request is dropped, not resent.
			UnityEngine.Debug.LogError("ServerRequestManager decode server response: " + ex.Message);
		}
		
		// Reached on success and after a caught exception; the Retry paths return earlier and skip
		// this removal. Removed by reference, since the queue cap may have dropped it in flight.
		m_PendingRequestList.Remove(oRequest);
		m_SendingRequest = false;
		
		m_CurrentWebRequest.Dispose();
		m_CurrentWebRequest = null;
	}

	private void ReleaseCurrentWebRequest()
	{
		m_CurrentWebRequest.Dispose();
		m_CurrentWebRequest = null;
	}
#endregion
#region Pair private  Traitement d'erreur
	/// <summary>
	/// Clears the sending flag so Update can start the routine again. The request stays first in
	/// the list and is retried until it succeeds or the queue cap pushes it out.
	/// </summary>
	private void Retry(uint au32_ErrorID = uint.MaxValue, string ao_ErrorInfo = "")
	{
		m_SendingRequest = false;
	}
#endregion	
#endregion PROTECTED
}
