/*
 * Checks that Cipher encrypts the same text differently each time, decrypts it under the same
 * password, and under another password either throws or returns other text.
 */
using UnityEngine;
using Xunit;

public class CipherTests
{
    [Fact]
    public void StoredTextComesBackOnlyWithTheSamePassword()
    {
        GameRun.UseCipher("pass-one");
        string a = Cipher.Encrypt("127.0.0.1"), b = Cipher.Encrypt("127.0.0.1");
        Assert.NotEqual(a, b);
        Assert.Equal("127.0.0.1", Cipher.Decrypt(a));
        GameRun.UseCipher("pass-two");
        string other = null;
        try { other = Cipher.Decrypt(a); } catch (System.Security.Cryptography.CryptographicException) { }
        Assert.NotEqual("127.0.0.1", other);
    }
}
