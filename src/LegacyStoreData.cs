/*
 * Reads an old player profile file from the persistent data path, decrypts it with RNCryptor and
 * parses the resulting plist text into a Hashtable. A missing file, an empty decryption result or
 * a failed plist parse each logs a line and returns null. The two age methods return fixed values
 * and read no data.
 */
using System;
using System.IO;
using System.Collections;
using UnityEngine;

public class LegacyStoreData
{
    public LegacyStoreData() { }

    static string getUserProfilePath() {
        return Application.persistentDataPath + "/PlayerData";
    }

    public static bool IsLeacyProfileExist() {
        string path = getUserProfilePath();
        return File.Exists(path);
    }


    public static int ageRecorded(){
        return -1;
    }

    public static Hashtable GetLegacyStoreData() {
        string encodingKey = "RNCRYPTOR_KEY_PLACEHOLDER";
        
        if (!IsLeacyProfileExist()) {
            GameLogger.Log("Legacy Profile not exists");
            return null;
        }
        
        
        string path = getUserProfilePath();
        Byte[] bytes;
        using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read)) {
            bytes = new Byte[fs.Length];
            int len = (int)fs.Length;
            // The buffer is sized from the stream length, so the whole file is requested in a
            // single read.
            fs.Read(bytes, 0, len);
        }
        
        // The decryptor takes Base64 text here, so the raw file bytes are encoded before
        // decryption.
        string data = Convert.ToBase64String(bytes);
        RNCryptor.Decryptor decryptor = new RNCryptor.Decryptor();
        string output = decryptor.Decrypt(data, encodingKey);
        GameLogger.Log("Legacy Profile Output:" + output);
        
        if (string.IsNullOrEmpty(output)) {
            GameLogger.Log("Unable to decrypt legacy user profile");
            return null;
        }

        Hashtable hash = new Hashtable();
        // ParsePListStr fills hash through ref and reports success. When it returns false, null is
        // returned instead of the table.
        if(PListManager.ParsePListStr(output, ref hash)) {
            return hash;
        }

        GameLogger.Log("Failed parsing the plist");
        
        
        return null;
    }


    public static int getAge() {
        return 20;
    }
}
