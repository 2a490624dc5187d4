/*
 * Caches the token and service endpoints from an authorization response and hands them to the rest
 * of the program. setResult must run first: it stores the raw JSON text and copies four values
 * from it into static fields. Each getter returns its cached field when non-empty, re-parses the
 * stored text otherwise, and returns null if there is no text. When getToken finds no token at
 * all, it also starts a new authorization request.
 */
using UnityEngine;
using LitJson;
using ICSharpCode.SharpZipLib.Zip;
using System;

public class OauthResult
{
    /// <summary>
    /// Starts empty, so every getter returns null until setResult has run.
    /// </summary>
    static String oauthResult = "";
    static String crashUrl;
    static String token;
    static String recognizeUrl;
    static String keyUrl;

    public static void setResult(string result)
    {
        oauthResult = result;

        // The lookups below read the top-level token and the nested keys apis.log.crash,
        // apis.recognize.recognize and apis.recognize.get_keys.
        JSONNode jsonData = JSON.Parse(oauthResult);

        crashUrl = jsonData["apis"]["log"]["crash"].ToString();
        token = jsonData["token"].ToString();
        recognizeUrl = jsonData["apis"]["recognize"]["recognize"].ToString();
        keyUrl = jsonData["apis"]["recognize"]["get_keys"].ToString();
    }

    public static String getCrashUrl()
    {
        bool res = !string.IsNullOrEmpty(crashUrl);

        String crash = null;
        if (res)
        {
            crash = crashUrl;
        }
        else if (oauthResult != null && !"".EndsWith(oauthResult))
        {
            JSONNode jsonData = JSON.Parse(oauthResult);
            crash = jsonData["apis"]["log"]["crash"].ToString();
        }

        return crash;

    }

    public static String getToken()
    {
        bool res = !string.IsNullOrEmpty(token);

        String result = null;
        if (res)
        {
            result = token;
        }
        else if (oauthResult != null && !"".EndsWith(oauthResult))
        {
            JSONNode jsonData = JSON.Parse(oauthResult);
            result = jsonData["token"].ToString();
        }
        else
        {
            // The callbacks only log the outcome and nothing is assigned to result, so this call
            // still returns null.
            ZalraVikUtils.authRequest(() => {
                LogUtil.Log("auth scuess");
            }, (error) => {
                LogUtil.Log("auth fail: " + error);
            });
        }

        return result;
    }

    public static String getRecognizeUrl()
    {
        bool res = !string.IsNullOrEmpty(recognizeUrl);

        String result = null;
        if (res)
        {
            result = recognizeUrl;
        }
        else if (oauthResult != null && !"".EndsWith(oauthResult))
        {
            JSONNode jsonData = JSON.Parse(oauthResult);
            result = jsonData["apis"]["recognize"]["recognize"].ToString();
        }
        
        
        return result;
    }

    public static String getKeyUrl()
    {
        bool res = !string.IsNullOrEmpty(keyUrl);

        String result = null;
        if (res)
        {
            result = keyUrl;
        }
        else if (oauthResult != null && !"".EndsWith(oauthResult))
        {
            JSONNode jsonData = JSON.Parse(oauthResult);
            result = jsonData["apis"]["recognize"]["get_keys"].ToString();
        }

        return result;
    }

}
