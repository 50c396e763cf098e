/*
 * Static helpers that save and load strings in a per-platform folder near the app, plus text loads
 * from Resources. Every file path goes through GetPathForDocumentsFile. Write and Read handle
 * plain text, while WriteBinary and ReadBinary handle a single length-prefixed string and must be
 * used as a pair. Errors are caught and logged, and the readers return null on a missing file or
 * on failure.
 */
using System;
using System.IO;
using UnityEngine;

namespace telnotia
{
	//----------------------------------------------------------
	//-
	//- ver 1.0.2
	//- add .bundle
	//----------------------------------------------------------
    public class KWFile : MonoBehaviour
    {
		// Java의 BufferedWriter와 비슷한 역할 ( FileMode 수정하여 덮어쓰기, 파일 생성, 덧붙여쓰기 옵션 선택 )
        public static void Write(string a_szFileName, string a_szData)
        {
            try
            {
                // FileMode.Create truncates an existing file, so each call replaces the whole
                // content rather than appending.
                FileStream fileStream = new FileStream(GetPathForDocumentsFile(a_szFileName), FileMode.Create, FileAccess.Write);
                StreamWriter writer = new StreamWriter(fileStream);

                // WriteLine adds a line terminator, so Read returns the data followed by that
                // newline.
                writer.WriteLine(a_szData);

                writer.Close();
                fileStream.Close();
            }
            catch (Exception ex)
            {   
				// Failures are only logged; the caller gets no signal that nothing was written.
				Debug.LogError("Write Error : " + ex);
            }
        }

		// Java의 BufferedWriter와 비슷한 역할 ( FileMode 수정하여 덮어쓰기, 파일 생성, 덧붙여쓰기 옵션 선택 )
        public static void WriteBinary(string a_szFileName, string a_szData)
        {
            try
            {
                FileStream fileStream = new FileStream(GetPathForDocumentsFile(a_szFileName), FileMode.Create, FileAccess.Write);
				BinaryWriter writer = new BinaryWriter(fileStream);

                // BinaryWriter.Write(string) stores a length prefix before the UTF-8 bytes, so
                // only ReadBinary, through BinaryReader.ReadString, reads this file back
                // correctly.
                writer.Write(a_szData);

                writer.Close();
                fileStream.Close();
            }
            catch (Exception ex)
            {   
				Debug.LogError("Write Error : " + ex);
            }
        }

        // 파일 불러오기 ( a_szFileName을 반드시 정확히 적어야 함 )
        public static string Read(string a_szFileName)
        {
            try
            {
                string szPath = GetPathForDocumentsFile(a_szFileName);

                // A missing file is logged and falls through to return null, the same result as a
                // read error.
                if (File.Exists(szPath))
                {
                    FileStream fileStream = new FileStream(szPath, FileMode.Open, FileAccess.Read);

                    string szResult = "";
                    StreamReader reader;
                    using (reader = new StreamReader(fileStream))
                    {
                        szResult = szResult + reader.ReadToEnd();
                    }
                    reader.Close();
                    fileStream.Close();
                    return szResult;
                }
                else
                {
                    Debug.Log("Cant Find a_szFileName : " + a_szFileName + ", path : " + szPath);
                }
            }
            catch (Exception ex)
            {
				Debug.LogError("Read Error : " + ex);
            }

            return null;
        }

        public static string ReadBinary(string a_szFileName)
        {
            try
            {
                string szPath = GetPathForDocumentsFile(a_szFileName);

                if (File.Exists(szPath))
                {
                    using (FileStream fileStream = new FileStream(szPath, FileMode.Open, FileAccess.Read))
                    {
                    BinaryReader reader = new BinaryReader(fileStream);

                    // Reads just the first length-prefixed string; anything after it in the file
                    // is ignored.
                    string szResult = reader.ReadString();

                    reader.Close();
                    fileStream.Close();
                    return szResult;
                    }
                }
                else
                {
                    Debug.Log("Cant Find a_szFileName : " + a_szFileName + ", path : " + szPath);
                }
            }
            catch (Exception ex)
            {
				Debug.LogError("Read Error : " + ex);
            }

            return null;
        }
        
		// a_szFileName 파일이 있는지 조사
        public static bool Exists(string a_szFileName)
        {
            try
            {
                if (File.Exists(GetPathForDocumentsFile(a_szFileName)))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message);
            }
            // false covers both a missing file and an exception from building the path or checking
            // it.
            return false;
        }

        //- a_szFileName을 넣으면, Resources Load해서 반환한다.
        public static string ResourcesRead(string a_szFileName)
        {
            try
            {
                // Resources.Load looks the name up relative to a Resources folder, without
                // extension; a missing or non-text asset gives null, and so does any exception.
                TextAsset _asset = (TextAsset)Resources.Load(a_szFileName, typeof(TextAsset));
                if (_asset)
                {
                    return _asset.text;
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

		// ver 1.0.5 - exe로 빌드해서 그렇고 예외 처리
        public static string GetPathForDocumentsFile(string a_szFileName)
        {
			// On Android the last segment of persistentDataPath is dropped, and on other non-iOS
			// platforms the last segment of dataPath, e.g. a dataPath of /Games/App/App_Data
			// becomes /Games/App and save.txt resolves to /Games/App/save.txt.
			string path;
			
			// Android 일 때
			if (Application.platform == RuntimePlatform.Android)
			{
				//- 2019.12.24 : Redmi에서 실행파일이랑 다른 경로에 저장하는 이슈 해결.
				path = Application.persistentDataPath;
				path = path.Substring(0, path.LastIndexOf('/'));

				return Path.Combine(path, a_szFileName);
			}
			else if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				// On iOS files go in a Documents subfolder under the MyDocuments special folder.
				return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Documents"), a_szFileName);
			}
			else
			{
				path = Application.dataPath;
				path = path.Substring(0, path.LastIndexOf('/'));

				return Path.Combine(path, a_szFileName);
			}
        }

    }
}
