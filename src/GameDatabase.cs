/*
 * Builds a lookup table of data records from a JSON text asset in Resources. Awake loads the file,
 * passes each top-level entry's object to the subclass's MakeDataObject and stores each non-null
 * result under its DataID. After that, callers read records by id through GetObject. The class
 * also gives a static Instance that is found by a scene search on first use and cleared on
 * destroy. When UseDontDestroyOnLoad is set on a root object, the object survives scene loads.
 */
using UnityEngine;
using System.Collections.Generic;

using Boomlagoon.JSON;


/// <summary>
/// T1 is the stored record type; T2 is the component type that Instance searches the scene for.
/// </summary>
public abstract class GameDatabase<T1, T2> : MonoBehaviour where T1 : DatabaseObject where T2 : MonoBehaviour
{
    public bool UseDontDestroyOnLoad = false;
    protected Dictionary<string, T1> database = new Dictionary<string, T1>();

    /// <summary>
    /// A generic class's static field is separate for each closed type, so every T1/T2 pairing
    /// keeps its own cached instance.
    /// </summary>
    private static T2 instance = null;
    private JSONObject jsonData = null;
    public string filePath;
    private bool isDataInited = false;
    public static T2 Instance
    {
        get
        {
            // The search runs only while the cache is null, and it returns null if no active T2
            // exists.
            if (GameDatabase<T1, T2>.instance == null)
            {
                GameDatabase<T1, T2>.instance = GameObject.FindObjectOfType<T2>();
            }

            return GameDatabase<T1, T2>.instance;
        }
    }

    protected virtual void Start()
    {
        // The parent check limits DontDestroyOnLoad to root objects, which Unity requires.
        if (UseDontDestroyOnLoad && gameObject.transform.parent == null)
        {
            DontDestroyOnLoad(gameObject);
        }
    }

    void OnDestroy()
    {
        // Clearing the cache makes the next Instance access search again instead of returning a
        // destroyed object.
        GameDatabase<T1, T2>.instance = null;
    }

    public bool IsDataInitialized
    {
        get { return isDataInited; }
    }

    protected virtual void Awake()
    {
        // Building in Awake means the table is filled before Start runs on objects loaded with it.
        ConstructItemDatabase();
    }

    protected virtual bool LoadJsonData(string path)
    {
        // resources폴더에서 JSON파일 읽어오기
        TextAsset jsonAsset = Resources.Load<TextAsset>(filePath);
        // Resources.Load returns null for a missing asset, so the null check below catches it and
        // returns false with a warning.
        if (jsonAsset != null)
            jsonData = JSONObject.Parse(jsonAsset.text);

        if (jsonData == null)
        {
            Debug.LogWarning(gameObject.name + " - JSON 데이터를 불러올 수 없습니다." + path);
            return false;
        }

        return true;
    }

    public virtual void ConstructItemDatabase()
    {
        LoadJsonData(filePath);
        if (jsonData == null)
            return;

        // The keys of the top-level JSON entries are ignored; each record is stored under its own
        // DataID instead.
        System.Collections.IEnumerator iterator = jsonData.GetEnumerator();
        while (iterator.MoveNext())
        {
            KeyValuePair<string, JSONValue> entry = (KeyValuePair<string, JSONValue>)iterator.Current;
            JSONObject jsonObj = entry.Value.Obj;

            T1 dataObj = MakeDataObject(jsonObj);
            if (dataObj != null)
            {
                // When two records share a DataID, the first one is kept and every later one is
                // logged and dropped.
                if (database.ContainsKey(dataObj.DataID))
                {
                    Debug.LogError(gameObject.name + "(" + typeof(T2).ToString() + ") 중복키 발견 : " + dataObj.DataID);
                }
                else
                {
                    database.Add(dataObj.DataID, dataObj);
                }
            }
            else
            {
                Debug.LogWarning(gameObject.name + "(" + typeof(T2).ToString() + ") 데이터베이스 초기화 중 NULL인 객체가 발생하였습니다.");
            }
        }

        // This is set whenever the JSON parsed, even if no records were added.
        isDataInited = true;

        Debug.Log(gameObject.name + "(" + typeof(T2).ToString() + ")데이터베이스 초기화 완료. " + database.Count + "개 데이터");
    }

    // 데이터(JSON Object) =>  GameObject(DataObject)
    protected abstract T1 MakeDataObject(JSONObject jsonObj);

    public virtual T1 GetObject(string id)
    {
        // An unknown id returns null instead of throwing.
        if (database.ContainsKey(id))
        {
            return database[id];
        }
        else
        {
            return null;
        }
    }

    public Dictionary<string, T1> GetDataBase()
    {
        // This hands out the live dictionary, so any change to it changes the database.
        return database;
    }

    public int Count
    {
        get
        {
            return database.Count;
        }
    }
}
