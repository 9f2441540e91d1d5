/*
 * Holds one player's name, level and experience and syncs them with an HTTP user service. Each
 * coroutine builds a URL from the base address, an action segment and the id, sends JSON through
 * the shared requests helper, and reads the outcome from the data field that the helper fills.
 * Update_Local_User issues a GET and copies name, exp and level from the reply, parsed by
 * json_to_dict, back into the fields. Callers run these as coroutines and must wait for each to
 * finish, since every call resets data and the next request overwrites it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using System.Text;
using UnityEngine;

class Character
{
    /// <summary>
    /// Base address of the user service; the DB_URL environment variable overrides the built-in
    /// default.
    /// </summary>
    private string DB_url = System.Environment.GetEnvironmentVariable("DB_URL") ?? "http://203.0.113.10:5000/user";
    /// <summary>
    /// Result of the last request: the response body after a successful GET, "Success" after a
    /// successful POST, "Error" on failure, and empty until a request completes.
    /// </summary>
    private string data;
    private string id;
    public string name;
    public int level;
    public int exp;
    public Character(string id, string name, int level, int exp)
    {
        this.data = "";
        this.id = id;
        this.name = name;
        this.level = level;
        this.exp = exp;
    }
    /// <summary>
    /// Leaves name null and level and exp at zero until Update_Local_User fills them;
    /// FirebaseManager.get_PlayerState treats a null name as not loaded.
    /// </summary>
    public Character(string id)
    {
        this.data = "";
        this.id = id;
    }

    public IEnumerator Update_DB_User()
    {
        Debug.Log("Update_DB_User");
        data = "";

        // An id "abc" gives the base address followed by "/update/abc".
        string url = DB_url + "/update/" + id;

        // The body carries name, level and exp as strings from json_format_Character; the id
        // travels only in the URL.
        string js = toJson();

        // Yielding the nested enumerator makes the request finish before the log below reads data.
        yield return requests("POST", url, js);

        Debug.LogFormat("data:{0}", data);

    }

    public IEnumerator Add_DB_User()
    {
        
        Debug.Log("Add_DB_User");
        data = "";

        string url = DB_url + "/add/" + id;
        string js = toJson();

        yield return requests("POST", url, js);

        Debug.LogFormat("data:{0}", data);
    }

    public IEnumerator Update_Local_User()
    {
        Debug.Log("Update_Local_User");
        data = "";

        string url = DB_url + "/get/" + id;
        // This body is not empty, so requests attaches the DownloadHandlerBuffer that the GET
        // branch reads the reply text from.
        string js = JsonUtility.ToJson(this);


        yield return requests("GET", url, js);

        // After a failure data is "Error", which has no quotes, so the dictionary comes back empty
        // and the lookups below throw into the catch.
        Dictionary<string, object> dict = json_to_dict(data);

        yield return null;

        try
        {
            name = (string)dict["name"];
            // json_to_dict keeps only quoted text, so exp and level must arrive as quoted strings
            // for int.Parse to read them.
            exp = int.Parse((string)dict["exp"]);
            level = int.Parse((string)dict["level"]);

            Debug.LogFormat(__str__());
        }
        catch
        {
            // A missing key or an unparsable number lands here; fields assigned before the failing
            // line keep their new values and the rest keep their old ones.
            Debug.Log("Update Local User Error！ Maybe is do Register");
        }
    }

    public string get_Id()
    {
        return id;
    }
    
    #region private
    private IEnumerator requests(string Method, string URL, string req_data = "")
    {
        Debug.LogFormat("request {0}", Method);
        using (UnityWebRequest request = new UnityWebRequest(URL, Method))
        {
            // With an empty body no header, upload handler or download handler is set.
            if (req_data != "")
            {
                byte[] jsonToSend = new System.Text.UTF8Encoding().GetBytes(req_data);
                
                request.SetRequestHeader("Content-Type", "application/json");
                request.uploadHandler = new UploadHandlerRaw(jsonToSend);
                request.downloadHandler = new DownloadHandlerBuffer();
            }
            yield return request.SendWebRequest();
            // Any result other than Success, including connection and protocol errors, sets data
            // to "Error".
            if (request.result == UnityWebRequest.Result.Success)
            {
                if (Method.Equals("GET"))
                {
                    data = request.downloadHandler.text;
                }
                else
                {
                    data = "Success";
                }
                Debug.LogFormat("{0} 請求成功！", Method);
            }
            else
            {
                data = "Error";
                Debug.LogFormat("{0} 請求失敗！",Method);
            }
        }
        yield return null;
    }
    // GET
    private static Dictionary<string, object> json_to_dict(string json)
    {
        // Splitting on double quotes leaves each quoted string at an odd index: {"a":"1","b":"2"}
        // yields {, a, :, 1, comma, b, :, 2, } so keys sit at 1 and 5 and values at 3 and 7.
        string[] tokens = json.Split('"');

        // Each pair spans four tokens; the trailing brace token is dropped by integer division, so
        // 9 tokens give 2 slots.
        string[] keys = new string[(tokens.Length / 4)];
        string[] values = new string[keys.Length];
        int c = 0;
        for (int i = 0; i < tokens.Length; i++)
        {
            // Indices 1, 5, 9 hold keys and 3, 7, 11 hold values; c advances only after a value,
            // so a key and its value share slot c.
            if ((i - 1) % 4 == 0)
            {
                keys[c] = tokens[i];
          
            }
            if ((i - 3) % 4 == 0)
            {
                values[c] = tokens[i];
                c += 1;
            }

        }

        Dictionary<string, object> dict = new Dictionary<string, object>();

        for (int i = 0; i < keys.Length; i++)
        {
            // When a key appears twice, the later value overwrites the earlier one.
            dict[keys[i]] = values[i];
        }


        return dict;
    }
    // POST
    private string toJson()
    {
        return new json_format_Character(name, level.ToString(), exp.ToString()).get_json();
    }
    /// <summary>
    /// Builds the same JSON with one field replaced by value; an unrecognised key produces the same
    /// output as toJson().
    /// </summary>
    private string toJson(string key, string value)
    {
        if (key == "name")
        {
            return new json_format_Character(value, level.ToString(), exp.ToString()).get_json();

        }
        else if (key == "level")
        {
            return new json_format_Character(name, value, exp.ToString()).get_json();

        }
        else if (key == "exp")
        {
            return new json_format_Character(name, level.ToString(), value).get_json();

        }
        else
        {
            return new json_format_Character(name, level.ToString(), exp.ToString()).get_json();

        }
    }

#endregion
    public string __str__()
    {
        return string.Format("name:{0}, level:{1}, exp:{2}", name, level, exp);
    }
}
/// <summary>
/// Wire shape of a user record; all three fields are strings, so JsonUtility writes them quoted,
/// which is the form json_to_dict can read back.
/// </summary>
class json_format_Character
{
    public string name ;
    public string level ;
    public string exp ;
    public json_format_Character(string name, string level, string exp)
    {
        this.name = name;
        this.level =level ;
        this.exp= exp ;
    }
    /// <summary>
    /// Leaves name null, so JsonUtility omits nothing but writes name as an empty or null value
    /// depending on its serializer.
    /// </summary>
    public json_format_Character(string level, string exp)
    {
        this.level = level;
        this.exp = exp;
    }
    public string get_json()
    {
        return JsonUtility.ToJson(this);
    }
}
