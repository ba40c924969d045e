/*
 * Holds string key/value pairs in memory and saves them as JSON in FormData.abt under
 * API.AssetRoot. The constructor reads the whole file. If the file has content, it restores the
 * dictionary through Serialization, whose parallel keys and values lists are what JsonUtility
 * reads and writes; otherwise it starts empty. Set, get, check and remove work only in memory, and
 * SaveData writes to disk. CleanMgr saves and then drops the dictionary. After that, every
 * accessor logs an error and returns a default, since only the constructor creates the dictionary.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Collections.Generic;
using UnityEngine;
using SLua;

[CustomLuaClass]
public class UserDataMgr
{
    private Dictionary<string, string> _userDatas = null;

    public UserDataMgr()
    {
        Debug.LogWarning("UserDataMgr Init");
        string dataPath = API.AssetRoot + "FormData.abt";
        // OpenOrCreate turns a missing file into an empty one, so a first run decodes an empty
        // string and starts with an empty dictionary.
        using (FileStream fileS = new FileStream(dataPath, FileMode.OpenOrCreate))
        {
            int len = (int)fileS.Length;
            byte[] datas = new byte[len];
            int readLen = fileS.Read(datas, 0, datas.Length);
            string formData = UnicodeEncoding.UTF8.GetString(datas);
            if (!string.IsNullOrEmpty(formData))
            {
                // JsonUtility fills the lists and then calls OnAfterDeserialize, which builds the
                // dictionary that ToDictionary returns.
                _userDatas = JsonUtility.FromJson<UserData.Serialization<string, string>>(formData).ToDictionary();
            }
            // Covers an empty file, and any case where nothing was restored.
            if (_userDatas == null)
            {
                _userDatas = new Dictionary<string, string>();
            }
            fileS.Close();
        }
    }

    public void CleanMgr()
    {
        Debug.LogWarning("UserDataMgr Release");
        if (_userDatas != null)
        {
            // Saving comes before Clear so the final state reaches disk. A failed save is only
            // logged, and the data is dropped anyway.
            SaveData();
            _userDatas.Clear();
            _userDatas = null;
        }
    }

    public void SetValue(string key, string value)
    {
        if (_userDatas == null)
        {
            Debug.LogError("User Data Error: Set Value Into Null Dict");
            return;
        }
        // Empty keys and values are ignored without a message, so an empty string can't be stored;
        // RemoveKey clears an entry.
        if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(value))
        {
            return;
        }
        // Remove then Add overwrites an existing key without the duplicate-key exception that Add
        // alone would throw.
        _userDatas.Remove(key);
        _userDatas.Add(key, value);
    }

    public string GetValue(string key)
    {
        if (_userDatas == null)
        {
            Debug.LogError("User Data Error: Get Value On Null Dict");
            return null;
        }
        if (string.IsNullOrEmpty(key))
        {
            return null;
        }
        string value = null;
        // A missing key leaves value null, so a null result also covers an empty key or a released
        // manager.
        _userDatas.TryGetValue(key, out value);
        return value;
    }

    public bool HasKey(string key)
    {
        if (_userDatas == null)
        {
            Debug.LogError("User Data Error: Has Key On Null Dict");
            return false;
        }
        if (string.IsNullOrEmpty(key))
        {
            return false;
        }
        return _userDatas.ContainsKey(key);
    }

    public void RemoveKey(string key)
    {
        if (_userDatas == null)
        {
            Debug.LogError("User Data Error: Remove Key On Null Dict");
            return;
        }
        if (string.IsNullOrEmpty(key))
        {
            return;
        }
        _userDatas.Remove(key);
    }

    /// <summary>
    /// FileMode.Create truncates the file, so each call rewrites the whole dictionary. Any
    /// exception is logged and returns false.
    /// </summary>
    public bool SaveData()
    {
        try
        {
            // ToJson triggers OnBeforeSerialize, which copies the dictionary into the two lists
            // that are written.
            string jsonStr = JsonUtility.ToJson(new UserData.Serialization<string, string>(_userDatas));
            if (string.IsNullOrEmpty(jsonStr))
            {
                Debug.LogError("User Data Error: Trans Json String Is Null");
                return false;
            }
            string dataPath = API.AssetRoot + "FormData.abt";
            using (FileStream fileS = new FileStream(dataPath, FileMode.Create))
            {
                byte[] datas = UnicodeEncoding.UTF8.GetBytes(jsonStr);
                fileS.Write(datas, 0, datas.Length);
                fileS.Close();
            }
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError("User Data Error: Save Failed " + e.Message);
            return false;
        }
    }
}

namespace UserData
{
    /// <summary>
    /// 序列化封装类 用于序列化字典
    /// </summary>
    /// <typeparam name="TKey">字典key类型</typeparam>
    /// <typeparam name="TValue">字典value类型</typeparam>
    [Serializable]
    public class Serialization<TKey, TValue> : ISerializationCallbackReceiver
    {

        [SerializeField]
        List<TKey> keys;

        [SerializeField]
        List<TValue> values;

        /// <summary>
        /// target is not serialized. The constructor sets it for saving, and OnAfterDeserialize
        /// rebuilds it when loading.
        /// </summary>
        Dictionary<TKey, TValue> target;
        public Serialization(Dictionary<TKey, TValue> target)
        {
            this.target = target;
        }

        public Dictionary<TKey, TValue> ToDictionary() { return target; }

        /// <summary>
        /// Json序列化前回调
        /// </summary>
        public void OnBeforeSerialize()
        {
            // Keys and Values of the same unmodified Dictionary enumerate in matching order, so
            // keys[i] pairs with values[i].
            keys = new List<TKey>(target.Keys);
            values = new List<TValue>(target.Values);
        }

        /// <summary>
        /// Json反序列化后回调
        /// </summary>
        public void OnAfterDeserialize()
        {
            // Taking the shorter length drops unpaired entries, so 3 keys and 2 values give 2
            // entries. A repeated key makes Add throw.
            var count = Math.Min(keys.Count, values.Count);
            target = new Dictionary<TKey, TValue>(count);
            for (var i = 0; i < count; ++i)
            {
                target.Add(keys[i], values[i]);
            }
        }

    }
}
