/*
 * Load parses the JSON text from KWFile into the four static fields and keeps the current values
 * when that text is null or empty. Save writes the fields back under the same four keys.
 */
using LitJson;

namespace telnotia
{
    // The login form's remembered values, kept in a file beside the program through KWFile.
    public static class AccountRecord
    {
        const string fileName = "AccountRecord.json";

        public static string userId = string.Empty;
        public static string password = string.Empty;
        public static bool rememberAccountCheck;
        public static bool useVRDeviceCheck;

        public static void Load()
        {
            string text = KWFile.Read(fileName);
            if (string.IsNullOrEmpty(text))
                return;

            JsonData data = JsonMapper.ToObject(text);
            // Each field is set as soon as its key is read. A missing key or a value of another
            // type throws partway through and leaves the earlier fields already changed.
            userId = (string)data["userId"];
            password = (string)data["password"];
            rememberAccountCheck = (bool)data["rememberAccountCheck"];
            useVRDeviceCheck = (bool)data["useVRDeviceCheck"];
        }

        public static void Save()
        {
            JsonData data = new JsonData();
            data["userId"] = userId;
            data["password"] = password;
            data["rememberAccountCheck"] = rememberAccountCheck;
            data["useVRDeviceCheck"] = useVRDeviceCheck;
            KWFile.Write(fileName, data.ToJson());
        }
    }
}
