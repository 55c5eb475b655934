using UnityEngine;
using Xunit;

public class CipherTests
{
    static void UsePassword(string password)
    {
        var go = new GameObject("ServerManager");
        go.SetActive(false);
        ServerManager.Me = go.AddComponent<ServerManager>();
        ServerManager.Me.CipherPassword = password;
    }

    [Fact]
    public void StoredTextComesBackOnlyWithTheSamePassword()
    {
        UsePassword("pass-one");
        string a = Cipher.Encrypt("127.0.0.1"), b = Cipher.Encrypt("127.0.0.1");
        Assert.NotEqual(a, b);
        Assert.Equal("127.0.0.1", Cipher.Decrypt(a));
        UsePassword("pass-two");
        string other = null;
        try { other = Cipher.Decrypt(a); } catch (System.Security.Cryptography.CryptographicException) { }
        Assert.NotEqual("127.0.0.1", other);
    }
}
