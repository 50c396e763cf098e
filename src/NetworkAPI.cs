/*
 * JSON-over-HTTP client for a login and contents-list service, plus the shared product list and an
 * image download component. CallAPI POSTs each request from a coroutine and hands its callback the
 * parsed JsonData or null; the caller passes that to CallbackLogin or CallbackContentsList, which
 * check for result "0" and store the outcome. CallbackLogin must succeed before ContentsList,
 * because the token it saves is sent in the AUTHORIZATION header. Parsed contents are kept in
 * contentsList for lookups by name.
 */
namespace telnotia
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Text;

	using LitJson;

	using UnityEngine;
	using UnityEngine.Networking;

	/// <summary>
	/// Serialized by LitJson into the request body that Login sends.
	/// </summary>
	[Serializable]
	public class API_Login
	{
		public string id = "";
		public string password = "";
	}


	[Serializable]
	public class API_Token
	{
		public string grantType = "";
		public string clientId = "";
		public string refreshToken = "";
	}

	[Serializable]
	public class API_ContentsAction
	{
		public string actionType = "";
		public string contentsSeq = "";
		public string category1 = "";
		public string category2 = "";
		public string category3 = "";
		public string grade = "";
		public string name = "";
		public string description = "";
	}

	[Serializable]
	public class API_ContentsFileAction
	{
		public string actionType = "";
		public string contentsSeq = "";
		public string fileSeq = "";
	}

	[Serializable]
	public class API_ContentsList
	{
		public string pageNum = "";
		public string pageSize = "";
		public string category1 = "";
		public string category2 = "";
		public string category3 = "";
	}

	/// <summary>
	/// Filled by CallbackContentsList from each list entry; the startup screen splits imageArr and
	/// joins its second piece onto imageUrl.
	/// </summary>
	[Serializable]
	public class ContentsInfo
	{
		public string seq = "";
		public string description = "";
		public string name = "";
		public string regDate = "";
		public string grade = "";
		public string step = "";
		public string category1 = "";
		public string category2 = "";
		public string category3 = "";
		public string imageArr = ""; 	// url 리스트
		public string imageUrl = "";	// 이미지 baseUrl
		public string fileUrl = "";		// asset 주소 
	}

	// ver 1.2.1
	public static class ProductList
	{
		public static bool UseStreamingAssets { get; set; }	// ver 1.2.1

		public class ProductParam
		{
			public string Desc { get; set; }
			public string RemoteImageUrl { get; set; }
			public Texture2D Texture { get; set; }
			public bool IsDownloaded { get; set; }

			// ver 1.2.1
			public string RemoteBundlesUrl { get; set;}
		}

		// ver 1.2.1
		public static List<ProductParam> ProductInfos = new List<ProductParam>();
	}

	// ver 1.2.1 - remote image downloader : to be a generic class
	public class RemoteImageDownloader : MonoBehaviour
	{
		/// <summary>
		/// Called with the URL and the texture, or with null on failure; it is not called for an
		/// empty URL.
		/// </summary>
		public Action<string, Texture2D> onDownloadCompleted = null;

		public void StartDownload(string url)
		{
			// Stops a download already running on this component, so one component handles one URL
			// at a time and the superseded download never calls back.
			StopAllCoroutines ();
			StartCoroutine(Download(url));
		}

		IEnumerator Download (string url)
		{
			if (string.IsNullOrEmpty(url))
				yield break;

			var www = UnityWebRequest.Get(url);
			// true makes the downloaded texture readable.
			var tex = new DownloadHandlerTexture(true);
			www.downloadHandler = tex;

			yield return www.SendWebRequest();

			// Extra wait after the request yield; it leaves early once an error string appears.
			while (!www.isDone) {
				yield return null;
				if (!string.IsNullOrEmpty(www.error))
					break;
			}

			// Network and HTTP errors, and a response that did not decode to a texture, all report
			// null.
			if( www.isNetworkError || www.isHttpError || tex.texture == null )
			{
				Debug.LogErrorFormat("RemoteImageDownloader.Download> Texture: {0}, Error: {1}, ", url, www.error);
				if (onDownloadCompleted != null)
					onDownloadCompleted(url, null);
			}
			else
			{
				if (onDownloadCompleted != null) {
					// The texture is named after the GameObject hosting this component.
					tex.texture.name = this.gameObject.name;

					onDownloadCompleted(url, tex.texture);
				}
			}
			www.Dispose();

		}
	}

	// ver 1.2.1 - remote text downloader : to be a generic class
	public class RemoteTextDownloader : MonoBehaviour
	{
		public bool StartDownload(string url)
		{
			return true;
		}
	}

	// 통신 정의
	public class NetworkAPI : Singleton<NetworkAPI>
	{

		/// <summary>
		/// Base for every endpoint; Login and resource/ContentsList are appended to it.
		/// </summary>
		readonly string m_szBaseURL = "https://api.example/api/";

		public string m_szToken = "";
		public string m_szRefreshToken = "";
		/// <summary>
		/// Static, so the expire time set by CallbackLogin is shared by all instances.
		/// </summary>
		public static string m_szTokenExpireTime = "";

		/// <summary>
		/// Holds the step 1 entries from the most recent list response.
		/// </summary>
		List<ContentsInfo> contentsList = new List<ContentsInfo>();

		//- 외부에서 정보를 확인하기 위해 매서드 추가.
		public List<ContentsInfo> GetContentsList()
		{
			// Returns the live list rather than a copy, so callers see later clears.
			return contentsList;
		}
	
		// 로그인 요청
		public void Login (string userId, string password, Action<object> callbackLogin)
       	{			
			//- Make JSON Data
			API_Login login = new API_Login();
				login.id = userId;
				login.password = password;

			// Sent with bAuth false, so no AUTHORIZATION header is set.
			string jsonData = JsonMapper.ToJson(login);
			string szURL = m_szBaseURL + "Login";

			//- Request API
			StartCoroutine(CallAPI(szURL, jsonData, callbackLogin, false));
		}

		public bool CallbackLogin(object param, Action<string> callbackError)
		{
            // A null param, from a request error or an unparseable body, returns false without
            // calling callbackError.
            JsonData jsonData = param as JsonData;
            if (jsonData == null)                
                return false;
			
            //- MENU_LOGIN을 Unity가 보내면, 서버에서 Echo Back을 해준다.
            //- return : 0 : success, 10 : login failed
            if (jsonData["result"].ToString() == "0")
            {
                // Stores the token that CallAPI later puts in the AUTHORIZATION header of
                // authenticated requests such as ContentsList.
                m_szToken               = jsonData["token"].ToString();
                m_szRefreshToken        = jsonData["refreshToken"].ToString();
                m_szTokenExpireTime     = jsonData["expireTime"].ToString();

                return true;
            }
			else
			{
				if (callbackError != null)
					callbackError("Failed to login");
			}
			
			return false;
		}
		
		// 컨텐츠 리스트 요청
		public void ContentsList(Action<object> callbackContentsList)
		{
			API_ContentsList _APIContentsList = new API_ContentsList();
			// Always asks for the first page of up to 100 items with all three categories 0.
			_APIContentsList.pageNum = "1";
			_APIContentsList.pageSize = "100";
			_APIContentsList.category1 = "0";
			_APIContentsList.category2 = "0";
			_APIContentsList.category3 = "0";
            
			string jsonData = JsonMapper.ToJson(_APIContentsList);
			string szURL = m_szBaseURL + "resource/ContentsList";

			//- Request API
			StartCoroutine(CallAPI(szURL, jsonData, callbackContentsList, true));

		}

		// callback 값을 받아서 처리
		public bool CallbackContentsList(object param, Action<string> callbackError)
		{
            JsonData jsonData = param as JsonData;
            if (jsonData == null)
            	return false;

			//- clear contentsList
			contentsList.Clear();

            if (jsonData["result"].ToString() == "0")
            {
                string rowCount = jsonData["rowCount"].ToString();
                JsonData parsingList = jsonData["list"];

                // Reads twelve keys from each entry and keeps only those with step 1, e.g. entries
                // with steps 1, 0, 1 leave two.
                for (int i = 0; i < parsingList.Count; i++)
                {
                    ContentsInfo contents = new ContentsInfo();
                    contents.seq            = parsingList[i]["seq"].ToString();
                    contents.description    = parsingList[i]["description"].ToString();
                    contents.name           = parsingList[i]["name"].ToString();
                    contents.regDate        = parsingList[i]["regDate"].ToString();
                    contents.grade          = parsingList[i]["grade"].ToString();
                    contents.step           = parsingList[i]["step"].ToString();
                    contents.category1      = parsingList[i]["category1"].ToString();
                    contents.category2      = parsingList[i]["category2"].ToString();
                    contents.category3      = parsingList[i]["category3"].ToString();
                    contents.imageArr       = parsingList[i]["imageArr"].ToString();
					contents.imageUrl       = parsingList[i]["imageUrl"].ToString();
					contents.fileUrl        = parsingList[i]["fileUrl"].ToString();

                    //- 작업 중인것만 표시
                    if (contents.step == "1")       //- 1 = complete
                        contentsList.Add(contents);
                }

                return true;
            }
			else
			{
				if (callbackError != null)
					callbackError("Cannot get the contents list!");
			}
			
			return false;
		}

        /// <summary>
        /// Posts jsonData as a UTF-8 JSON body and passes the callback either the parsed JsonData
        /// or null.
        /// </summary>
        IEnumerator CallAPI(string url, string jsonData, Action<object> callback, bool bAuth = true)       //- 인증이 필요 없으면 false
        {
            UnityWebRequest uwr = new UnityWebRequest(url, "POST");

            // POST 데이터 생성
            UTF8Encoding encoding = new System.Text.UTF8Encoding();
            byte[] jsonToSend = encoding.GetBytes(jsonData);

            // POST Request 설정
            uwr.uploadHandler = new UploadHandlerRaw(jsonToSend);
            uwr.downloadHandler = new DownloadHandlerBuffer();

            // Header 설정
            uwr.SetRequestHeader("Content-Type", "application/json");
            uwr.SetRequestHeader("Accept", "application/json");
            
			//- 인증 설정
			if (bAuth)
				uwr.SetRequestHeader("AUTHORIZATION", m_szToken);
            
			// Request 요청
			yield return uwr.SendWebRequest();

			while(!uwr.downloadHandler.isDone)
			{
				yield return null;
				if(!string.IsNullOrEmpty(uwr.error))
					break;
			}

			// Network or HTTP errors call back with null.
			if (uwr.isNetworkError || uwr.isHttpError) {
				Debug.LogFormat("<color=red>Error while requesting: {0}</color>", uwr.error);
				if (callback != null)
					callback(null);
			}
			else
			{
                // 응답이 JSON 형태면 JsonData로 Parsing해서 callback을 호출 
                JsonData jsonResult = null;
                // A body that is not valid JSON is logged, and the callback still runs, with null.
                try { jsonResult = JsonMapper.ToObject(uwr.downloadHandler.text); }
                catch (JsonException e) { Debug.LogFormat("<color=red>Error while reading the answer: {0}</color>", e.Message); }
                if (callback != null)
                {
                    callback(jsonResult);
                }
            }
			// Disposed only after the callback has returned.
			uwr.Dispose();
		}

		public void LogContents()
		{
			foreach (var item in contentsList) {
				Debug.LogFormat("Contents: name({0}), seq({1}), fileUrl({2}), imageArr({3})", item.name, item.seq, item.fileUrl, item.imageArr);
			}
		}

		public string GetContentSeq (string contentsName)
		{
			// Exact, case-sensitive name match on the first entry; an empty string when none is
			// found.
			var item = contentsList.Find( x => x.name.Equals(contentsName));
			
			if (item == null)
				return string.Empty;

			return item.seq;
		}

		public string GetContentsBundleUrl (string contentsName)
		{
			var item = contentsList.Find( x => x.name.Equals(contentsName));
			
			if (item == null)
				return string.Empty;

			return item.fileUrl;
		}
	}
}
