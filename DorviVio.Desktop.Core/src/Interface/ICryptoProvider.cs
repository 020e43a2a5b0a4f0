/*
 * Contract for creating a key pair returned as two strings and for encrypting and decrypting with
 * a given key or without one. It also wraps streams in crypto streams and converts a CSP public
 * key.
 */
using DorviVio.Desktop.Core.Model;
using System;
using System.IO;
using System.Security.Cryptography;

namespace DorviVio.Desktop.Core.Interface
{
    public interface ICryptoProvider
    {
        RSAKeyFormat KeyFormat { get; }
        Tuple<string, string> CreateKeyPair();
        byte[] Encrypt(string key, string data, RSAKeyFormat keyFormat = RSAKeyFormat.CSP);        
        string Decrypt(string key, byte[] data);
        string Encrypt(string plainData);
        string Decrypt(string encryptedData);
        Stream GetCryptoStream(Stream plainStream, CryptoStreamMode mode);
        string EncodePublicKey(string cspPublicKey);
    }
}
