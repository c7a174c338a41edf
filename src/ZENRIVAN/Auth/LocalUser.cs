/*
 * Holds the current user's profile, device ids and credentials, and raises DataChanged when they
 * change. BindData merges a JSON object over the current values, and ClearData resets the sign-in
 * fields. Both notify only on a real change, and neither touches InstallId or AndroidId.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZENRIVAN.Auth
{
  public class LocalUser
  {
    public event Action DataChanged;

    public string SocialId { get; internal set; }
    public string Name { get; internal set; }
    public string Email { get; internal set; }
    public Uri PhotoUri { get; internal set; }

    public string[] InstallId { get; internal set; }
    public string AndroidId { get; internal set; }

    public GcCredentialsData GcCredentials { get; internal set; }
    public GpgsCredentialsData GpgsCredentials { get; internal set; }

    internal LocalUser()
    {
      // The credential objects start non-null, and ClearData restores them to this state.
      GcCredentials = new GcCredentialsData();
      GpgsCredentials = new GpgsCredentialsData();
    }

    internal void BindData(JObject data)
    {
      if (data == null)
        return;

      // Change detection compares the whole object serialized before and after, so DataChanged
      // fires only when some serialized value differs.
      var jsonBefore = JsonConvert.SerializeObject(this);
      // Missing or null keys keep the current value; for example, {"name":"B"} changes only Name.
      SocialId = (string)data["id"] ?? SocialId;
      Name = (string)data["name"] ?? Name;
      Email = (string)data["email"] ?? Email;
      // new Uri throws for a relative or malformed photo string, and the fields set above stay
      // updated.
      if (data["photo"] != null && data["photo"].Type != JTokenType.Null) PhotoUri = new Uri(data["photo"].ToString());
      var credentials = data["credentials"] as JObject;
      GpgsCredentials = credentials != null ? credentials.ToObject<GpgsCredentialsData>() : GpgsCredentials;
      if (DataChanged != null && !JsonConvert.SerializeObject(this).Equals(jsonBefore))
      {
        DataChanged();
      }
    }

    internal void ClearData()
    {
      // When all three are null, the method returns early, so the photo and credentials are not
      // reset and no event fires.
      if (SocialId == null && Name == null && Email == null)
        return;

      SocialId = null;
      Name = null;
      Email = null;
      PhotoUri = null;
      GcCredentials = new GcCredentialsData();
      GpgsCredentials = new GpgsCredentialsData();
      if (DataChanged != null)
      {
        DataChanged();
      }
    }

    [DataContract]
    public class GcCredentialsData
    {
      [DataMember(Name = "publicKeyUrl")] public string PublicKeyUrl { get; internal set; }

      [DataMember(Name = "signature")] public string Signature { get; internal set; }

      [DataMember(Name = "salt")] public string Salt { get; internal set; }

      [DataMember(Name = "timestamp")] public long Timestamp { get; internal set; }
    }

    [DataContract]
    public class GpgsCredentialsData
    {
      [DataMember(Name = "authCode")] public string AuthCode { get; internal set; }

      [DataMember(Name = "idToken")] public string IdToken { get; internal set; }

      [DataMember(Name = "scopes")] public string[] GrantedScopes { get; internal set; }
    }
  }
}
