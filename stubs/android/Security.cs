// Stands in for Mono.Android's Java.Security, Javax.Crypto, Android.Security.Keystore and
// Android.Hardware.Fingerprints, with Android.OS.CancellationSignal and Handler, the support library's
// ContextCompat and the Android.Manifest permission names: the Android key store (keys kept for
// the life of the process, AES done by .NET) and the fingerprint sensor, which the console's
// `finger ok|fail` touches.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Android.Content;
using Android.Security.Keystore;
using HostDevice;
using Javax.Crypto;

namespace Java.Security
{
    public interface IKey { }

    public class KeyStore : Java.Lang.Object
    {
        /// <summary>The Android key store's keys, by alias, for the whole process.</summary>
        internal static readonly Dictionary<string, SecretKey> Keys = new Dictionary<string, SecretKey>();

        KeyStore() { }

        public static KeyStore GetInstance(string type) =>
            type == "AndroidKeyStore" ? new KeyStore() : throw new Java.Lang.Exception("KeyStoreException: " + type + " not found");

        public void Load(ILoadStoreParameter param) { }

        public IKey GetKey(string alias, char[] password)
        {
            lock (Keys) return Keys.TryGetValue(alias, out var key) ? key : null;
        }

        public interface ILoadStoreParameter { }
    }
}

namespace Javax.Crypto
{
    using Java.Security;

    public enum CipherMode { EncryptMode = 1 }

    sealed class SecretKey : Java.Lang.Object, IKey
    {
        public SecretKey(byte[] encoded) { Encoded = encoded; }
        public byte[] Encoded { get; }
    }

    public class KeyGenerator : Java.Lang.Object
    {
        KeyGenParameterSpec spec;

        KeyGenerator() { }

        public static KeyGenerator GetInstance(string algorithm, string provider) =>
            algorithm == KeyProperties.KeyAlgorithmAes && provider == "AndroidKeyStore"
                ? new KeyGenerator()
                : throw new Java.Lang.Exception("NoSuchAlgorithmException: " + algorithm + " from " + provider);

        public void Init(KeyGenParameterSpec spec) => this.spec = spec;

        /// <summary>Makes a new 128-bit AES key (Android's default size) and keeps it under the spec's alias.</summary>
        public IKey GenerateKey()
        {
            var key = new SecretKey(RandomNumberGenerator.GetBytes(16));
            lock (KeyStore.Keys) KeyStore.Keys[spec.KeystoreAlias] = key;
            return key;
        }
    }

    public class Cipher : Java.Lang.Object
    {
        Aes aes;

        Cipher() { }

        public static Cipher GetInstance(string transformation) =>
            transformation == KeyProperties.KeyAlgorithmAes + "/" + KeyProperties.BlockModeCbc + "/" + KeyProperties.EncryptionPaddingPkcs7
                ? new Cipher()
                : throw new Java.Lang.Exception("NoSuchAlgorithmException: " + transformation);

        /// <summary>Encrypting with a key store key: AES/CBC with PKCS7 padding and a fresh random IV.</summary>
        public void Init(CipherMode opmode, IKey key)
        {
            var secret = key as SecretKey ?? throw new Java.Lang.Exception("InvalidKeyException: no AES key");
            aes = Aes.Create();
            aes.Mode = System.Security.Cryptography.CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = secret.Encoded;
            aes.GenerateIV();
        }
    }

}

namespace Android.Security.Keystore
{
    [Flags]
    public enum KeyStorePurpose { Encrypt = 1, Decrypt = 2 }

    public static class KeyProperties
    {
        public const string KeyAlgorithmAes = "AES";
        public const string BlockModeCbc = "CBC";
        public const string EncryptionPaddingPkcs7 = "PKCS7Padding";
    }

    public class KeyGenParameterSpec : Java.Lang.Object
    {
        KeyGenParameterSpec(string keystoreAlias) { KeystoreAlias = keystoreAlias; }

        internal string KeystoreAlias { get; }

        public class Builder : Java.Lang.Object
        {
            readonly string alias;
            public Builder(string keystoreAlias, KeyStorePurpose purposes) { alias = keystoreAlias; }
            public Builder SetBlockModes(params string[] blockModes) => this;
            public Builder SetUserAuthenticationRequired(bool required) => this;
            public Builder SetEncryptionPaddings(params string[] paddings) => this;
            public KeyGenParameterSpec Build() => new KeyGenParameterSpec(alias);
        }
    }
}

namespace Android.OS
{
    public class CancellationSignal : Java.Lang.Object { }

    public class Handler : Java.Lang.Object { }
}

namespace Android.Hardware.Fingerprints
{
    using Android.OS;

    public enum FingerprintAuthenticationFlags { None = 0 }

    /// <summary>The device's sensor: present, with a finger enrolled; `finger ok|fail` touches it.</summary>
    public class FingerprintManager : Java.Lang.Object
    {
        public bool IsHardwareDetected => true;
        public bool HasEnrolledFingerprints => true;

        /// <summary>
        /// Listens for the next touch; results come on the UI thread. A finger that does not match
        /// leaves the sensor listening, as on Android; a match ends the authentication.
        /// </summary>
        public void Authenticate(CryptoObject crypto, CancellationSignal cancel, FingerprintAuthenticationFlags flags, AuthenticationCallback callback, Handler handler)
        {
            void Touched(bool ok)
            {
                if (ok)
                    Phone.Post(() => callback.OnAuthenticationSucceeded(new AuthenticationResult()));
                else
                {
                    Phone.FingerprintListener = Touched;
                    Phone.Post(callback.OnAuthenticationFailed);
                }
            }
            Phone.FingerprintListener = Touched;
        }

        public class CryptoObject : Java.Lang.Object
        {
            public CryptoObject(Cipher cipher) { }
        }

        public abstract class AuthenticationCallback : Java.Lang.Object
        {
            public virtual void OnAuthenticationSucceeded(AuthenticationResult result) { }
            public virtual void OnAuthenticationFailed() { }
        }

        public class AuthenticationResult : Java.Lang.Object
        {
            internal AuthenticationResult() { }
        }
    }
}

namespace Android.Support.V4.Content
{
    using Android.Content.PM;

    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string Camera = "android.permission.CAMERA";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string UseFingerprint = "android.permission.USE_FINGERPRINT";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}
