/*
 * Uploads a PNG byte array to Amazon S3 as a Unity coroutine. It first obtains a Cognito identity
 * from the pool, then exchanges that identity for temporary credentials, and then sends a PUT
 * request signed with AWS Signature Version 4. The two Cognito steps report through callbacks that
 * fill shared locals, so a later step runs only when the earlier ones set no exception. The object
 * key is a fresh GUID; on HTTP 200, success receives the key and a website link built from it, and
 * otherwise failure is invoked without details.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using MiniJSON;

public static class AmazonS3Upload
{
    /// <summary>
    /// Codes 1001 and 1002 mark a bad identity reply, 2001 and 2002 a bad credentials reply, and
    /// 3001 a missing credential field; HTTP failures carry the response code.
    /// </summary>
    public class AmazonS3Exception : Exception
    {
        public AmazonS3Exception(long errorCode, string errorMessage)
            : base(errorMessage + " Code: " + errorCode)
        {
        }
    }

    #region Constants

    private const string IdentityPoolId = "<IDENTITY_POOL_ID>";
    private const string S3BucketName = "upload-bucket-example";
    private const string PngContentType = "image/png";
    private const string RegionEndpoint = "eu-central-1";
    private const string CannedAcl = "private";
    
    #endregion
    
    public static IEnumerator UploadPng(byte[] data, Action<string, string> success, Action failure)
    {
        string fileName = Guid.NewGuid().ToString();

        AmazonS3Exception amazonS3Exception = null;
        string identityId = null;
        var credentialsObj = new Dictionary<string, object>();
        
        // Yielding a nested IEnumerator runs it to completion before the coroutine continues, so
        // identityId is set or an error recorded by the next line.
        yield return CognitoIdentityAuth(IdentityPoolId, RegionEndpoint, value => { identityId = value; },
            error => amazonS3Exception = error);

        if (amazonS3Exception == null)
        {
            yield return CognitoCredentialsForIdentity(identityId, RegionEndpoint, value => { credentialsObj = value; },
                error => amazonS3Exception = error);
        }

        if (amazonS3Exception != null)
        {
            if (failure != null)
                failure();
            
            yield break;
        }

        // Each of the three credential fields used below is checked first; a missing field throws
        // AmazonS3Exception with code 3001.
        Array.ForEach(new[] {"SessionToken", "AccessKeyId", "SecretKey"}, field =>
        {
            if (!credentialsObj.ContainsKey(field))
            {
                throw new AmazonS3Exception(3001,
                    string.Format("Field {0} not found in credentials", field));
            }
        });

        // One timestamp feeds the header, the canonical request, the credential scope, the string
        // to sign and the signing key, because SigV4 needs all of them to agree.
        var date = DateTime.UtcNow;

        var www = UnityWebRequest.Put(string.Format("https://{0}.s3.amazonaws.com/{1}", S3BucketName, fileName), data);
        www.SetRequestHeader("Content-Type", PngContentType);
        // The body is not hashed; the same UNSIGNED-PAYLOAD marker must also appear in the
        // canonical request.
        www.SetRequestHeader("x-amz-content-sha256", "UNSIGNED-PAYLOAD");
        www.SetRequestHeader("x-amz-security-token", credentialsObj["SessionToken"].ToString());
        www.SetRequestHeader("x-amz-date", date.ToString("yyyyMMddTHHmmssZ"));
        www.SetRequestHeader("x-amz-acl", CannedAcl);
        
        // The canonical request is made of the method, the path, an empty query line, the
        // lowercase headers in alphabetical order, a blank line, the signed-header list and the
        // payload hash. Content-Type is sent but left out of the signed set.
        var canonicalRequest = www.method + "\n/" + fileName + "\n\n";
        canonicalRequest += string.Format("host:{0}.s3.amazonaws.com\n", S3BucketName.ToLower());
        canonicalRequest += string.Format("x-amz-acl:{0}\n", CannedAcl);
        canonicalRequest += "x-amz-content-sha256:UNSIGNED-PAYLOAD\n";
        canonicalRequest += string.Format("x-amz-date:{0:yyyyMMddTHHmmssZ}\n", date);
        canonicalRequest += string.Format("x-amz-security-token:{0}\n", credentialsObj["SessionToken"]);
        canonicalRequest += "\nhost;x-amz-acl;x-amz-content-sha256;x-amz-date;x-amz-security-token\nUNSIGNED-PAYLOAD";
        
        var credentialScope = string.Format("{0:yyyyMMdd}/{1}/s3/aws4_request", date, RegionEndpoint);
        var stringToSign = string.Format("AWS4-HMAC-SHA256\n{0:yyyyMMddTHHmmssZ}\n{1}\n{2}",
            date, credentialScope, ComputeHash(canonicalRequest));
        
        // The signing key is derived by chained HMAC-SHA256: "AWS4" plus the secret keys the date,
        // and each result in turn keys the region, then "s3", then "aws4_request". The final key
        // signs the string to sign, hex-encoded.
        var signature = ComputeKeyedHash("AWS4" + credentialsObj["SecretKey"], date.ToString("yyyyMMdd"));
        signature = ComputeKeyedHash(signature, RegionEndpoint);
        signature = ComputeKeyedHash(signature, "s3");
        signature = ComputeKeyedHash(signature, "aws4_request");
        var signedString = DataToHex(ComputeKeyedHash(signature, stringToSign));
        
        var auth = string.Format("AWS4-HMAC-SHA256 Credential={0}/{1:yyyyMMdd}/{2}/s3/aws4_request," +
                                 "SignedHeaders=host;x-amz-acl;x-amz-content-sha256;x-amz-date;x-amz-security-token," +
                                 "Signature={3}",
            credentialsObj["AccessKeyId"], 
            date,
            RegionEndpoint,
            signedString);
        
        www.SetRequestHeader("Authorization", auth);

        yield return www.Send();
        
        // Only status 200 with no transport error counts as success.
        if (!www.isError && www.responseCode == 200)
        {
            if (success != null)
                success(fileName, MakeLinkByKey(fileName));
        }
        else
        {
            amazonS3Exception = new AmazonS3Exception(www.responseCode,
                string.Format("Failed to upload data due to http error: {0}\n{1}", 
                    www.error, www.downloadHandler.text));

            if (failure != null)
                failure();
        }
    }

    /// <summary>
    /// Builds an http website-endpoint link from the bucket, the region and the object key; no
    /// request is made.
    /// </summary>
    public static string MakeLinkByKey(string key)
    {
        return string.Format("http://{0}.s3-website.{1}.amazonaws.com/{2}", S3BucketName, RegionEndpoint, key);
    }

    /// <summary>
    /// Calls Cognito GetId, selected by the X-Amz-Target header; the placeholder POST body is
    /// replaced by the JSON upload handler. The IdentityId string is passed to callback, and any
    /// other outcome is reported to failure.
    /// </summary>
    private static IEnumerator CognitoIdentityAuth(string identityPoolId, string regionEndpoint, 
        Action<string> callback, Action<AmazonS3Exception> failure)
    {
        var authRequest = UnityWebRequest.Post(
            string.Format("https://cognito-identity.{0}.amazonaws.com/", regionEndpoint), " ");
        
        authRequest.SetRequestHeader("Content-Type", "application/x-amz-json-1.1");
        authRequest.SetRequestHeader("X-Amz-Date", DateTime.UtcNow.ToString("yyyyMMddTHHmmssZ"));
        authRequest.SetRequestHeader("X-Amz-Target", "AWSCognitoIdentityService.GetId");

        var uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes("{\"IdentityPoolId\": \"" + identityPoolId + "\"}"));
        uploadHandler.contentType = "application/json";

        authRequest.uploadHandler = uploadHandler;
        yield return authRequest.Send();
        
        if (authRequest.isError)
        {
            failure(new AmazonS3Exception(authRequest.responseCode,
                string.Format("Failed cognito identity auth due to http error: {0}\n{1}",
                    authRequest.error, authRequest.downloadHandler.data)));
            
            yield break;
        }
        
        var result = Json.Deserialize(authRequest.downloadHandler.text) as Dictionary<string, object>;
        
        if (result == null)
        {
            failure(new AmazonS3Exception(1001, "Failed cognito identity auth due to wrong answer: bad json format"));
            yield break;
        }

        if (!result.ContainsKey("IdentityId"))
        {
            failure(new AmazonS3Exception(1002,
                "Failed cognito identity auth due to wrong answer: IdentityId field not found in " + 
                authRequest.downloadHandler.data));
            
            yield break;
        }
        
        callback(result["IdentityId"].ToString());
    }

    /// <summary>
    /// Same flow as CognitoIdentityAuth for GetCredentialsForIdentity; if Credentials is not a JSON
    /// object, the as-cast hands callback null.
    /// </summary>
    private static IEnumerator CognitoCredentialsForIdentity(string identityId, string regionEndpoint,
        Action<Dictionary<string, object>> callback, Action<AmazonS3Exception> failure)
    {
        var credentialsRequest = UnityWebRequest.Post(
            string.Format("https://cognito-identity.{0}.amazonaws.com/", regionEndpoint), " ");
        
        credentialsRequest.SetRequestHeader("Content-Type", "application/x-amz-json-1.1");
        credentialsRequest.SetRequestHeader("X-Amz-Date", DateTime.UtcNow.ToString("yyyyMMddTHHmmssZ"));
        credentialsRequest.SetRequestHeader("X-Amz-Target", "AWSCognitoIdentityService.GetCredentialsForIdentity");

        var uploadHandler = new UploadHandlerRaw(
            Encoding.UTF8.GetBytes("{\"IdentityId\": \"" + identityId + "\"}"));

        uploadHandler.contentType = "application/json";
        credentialsRequest.uploadHandler = uploadHandler;
        yield return credentialsRequest.Send();
        
        if (credentialsRequest.isError)
        {
            failure(new AmazonS3Exception(credentialsRequest.responseCode,
                string.Format("Failed get credentials for identity due to http error: {0}\n{1}",
                credentialsRequest.error, credentialsRequest.downloadHandler.data)));
            
            yield break;
        }
        
        var result = Json.Deserialize(credentialsRequest.downloadHandler.text) as Dictionary<string, object>;
        
        if (result == null) 
        {
            failure(new AmazonS3Exception(2001, "Failed to get credentials for identity due to wrong answer: bad json format"));
            yield break;
        }
        
        if (!result.ContainsKey("Credentials")) 
        {
            failure(new AmazonS3Exception(2002,
                "Failed to get credentials for identity due to wrong answer: Credentials field not found in " + 
                credentialsRequest.downloadHandler.data));
            yield break;
        }

        callback(result["Credentials"] as Dictionary<string, object>);
    }

    /// <summary>
    /// Hex SHA-256 of the UTF-8 canonical request, as embedded in the string to sign.
    /// </summary>
    private static string ComputeHash (string data) 
    {
        var hash = new SHA256Managed();
        return DataToHex(hash.ComputeHash(Encoding.UTF8.GetBytes(data)));
    }
    
    private static string DataToHex(IEnumerable<byte> data) 
    {
        // Gives lowercase hex, two characters per byte, which SigV4
        // requires; for example bytes 0x0A 0xFF become "0aff".
        return data.Aggregate(string.Empty, (current, theByte) => current + theByte.ToString("x2"));
    }
  
    /// <summary>
    /// Only the first derivation step uses a string key; later steps pass the previous HMAC bytes
    /// as the key.
    /// </summary>
    private static byte[] ComputeKeyedHash(string key, string data) 
    {
        return ComputeKeyedHash(Encoding.UTF8.GetBytes(key), data);
    }

    private static byte[] ComputeKeyedHash(byte[] key, string data) 
    {
        var hash = new HMACSHA256(key);
        return hash.ComputeHash(Encoding.UTF8.GetBytes(data));
    }
}
