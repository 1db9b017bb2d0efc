/*
 * Encrypts and decrypts strings with RSA using key pairs built into the class, and uses that to
 * seal and check per-object checksums. Concat reduces an object's DBField-tagged non-public
 * instance fields to one short string. GenerateChecksum encrypts that string with the public key
 * into the object's private checksum field. Checksum decrypts the field with the private key and
 * compares it with a fresh Concat. One shared instance is reached through Instance, and its
 * constructor loads the 768-bit key set; Encrypt builds a provider from the public parameters on
 * every call, while Decrypt reuses the rsa provider that each key setup method replaces.
 */
using System;
using System.Security.Cryptography;
using System.Reflection;
using System.Text;

/// <summary>
/// Gestiona la encriptación de la BBDD.
/// </summary>
namespace RenreTo.Encryption {

	/// <Summary>
	/// Gestiona la encriptación de strings y sus checksums correspondientes. El algoritmo usado por defecto es RSA.
	/// </Summary>
	public class EncryptionManager {
		/// <summary>
		/// Holds the imported private key; only Decrypt uses it, and each key setup method replaces
		/// it.
		/// </summary>
		private RSACryptoServiceProvider rsa;
		/// <summary>
		/// Public half of the active key set, read by Encrypt on every call.
		/// </summary>
		private RSAParameters publicKeyInfo;
		/// <summary>
		/// Full private parameters; a setup method imports them into rsa right after filling them
		/// in.
		/// </summary>
		private RSAParameters privateKeyInfo;
		/// <summary>
		/// Bit size copied onto each provider: 768 after construction, 2048 after
		/// SetupEncryptionKey_1_0_2.
		/// </summary>
		private int keySize;
		/// <summary>
		/// When false, Checksum reports every object as valid without reading it; it starts out
		/// true.
		/// </summary>
		private bool checksumEnabled;

		/// <Summary>
		/// Constructor
		/// </Summary>
		public EncryptionManager() {
			// Checksums start enabled and the 768-bit key set is loaded, so Encrypt and Decrypt
			// work right after construction.
			checksumEnabled = true;
			this.SetupEncryptionKey_1_1();
		}
		
		/// <summary>
		/// Built lazily by the Instance getter on first read; because the field is public it can
		/// also be assigned directly, and setting it to null makes the next read build a fresh
		/// manager with checksums enabled and the 768-bit keys.
		/// </summary>
		public static EncryptionManager instance = null;
		public static EncryptionManager Instance {
			get {
				if (instance == null) {
					instance = new EncryptionManager ();
				}
				return instance;
			}
		}

		/// <Summary>
		/// Encripta el string usando la clave pública.
		/// </Summary>
		/// <param name="dataToEncrypt">String a encriptar.</param>
		/// <returns>String encryptado.</returns>
		public string Encrypt(string dataToEncrypt) {          
			// Null and empty input come back unchanged rather than encrypted, and Decrypt passes
			// them through the same way.
			if (string.IsNullOrEmpty(dataToEncrypt)) {
				return dataToEncrypt;
			}

			// A fresh provider holding only the public key is made on every call; the shared rsa
			// field is not touched.
			RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();		
			rsa.KeySize = this.keySize;
			rsa.ImportParameters(this.publicKeyInfo);           
			
			byte[] byteText = Encoding.UTF8.GetBytes(dataToEncrypt);

			// The false flag selects PKCS#1 v1.5 padding, which limits input to the key size in
			// bytes minus 11: with the 768-bit key that is 96 − 11 = 85 UTF-8 bytes, the bound
			// Concat folds to, and longer input throws CryptographicException. The padding is
			// random, so the same text encrypts to a different string each time.
			byte[] cypherText = rsa.Encrypt(byteText, false);

			// Ciphertext is returned as Base64 so it fits in a string field.
			return System.Convert.ToBase64String(cypherText);
		}

		/// <Summary>
		/// Desencripta el string usando la clave privada.
		/// </Summary>
		/// <param name="dataToDecrypt">String a desencriptar</param>
		/// <returns>String desencryptado.</returns>
		public string Decrypt(string dataToDecrypt) {
			// This pass-through is how an unset checksum field becomes an empty string for
			// comparison.
			if (string.IsNullOrEmpty(dataToDecrypt)) {
				return dataToDecrypt;
			}

			// Input that is not Base64 throws FormatException here, and ciphertext made under
			// another key makes the next call throw CryptographicException; neither is caught.
			byte[] cypherText = System.Convert.FromBase64String(dataToDecrypt);		
																					
			// Uses the shared rsa provider, so it can only undo strings encrypted with the public
			// key of the key set loaded last.
			byte[] decryptedText = this.rsa.Decrypt(cypherText, false);

			return Encoding.UTF8.GetString(decryptedText);
		}

		/// <Summary>
		/// Genera el checksum de un objeto y lo guarda en el campo checksum del mismo.
		/// </Summary>
		/// <param name="o">El objeto sobre el que se genera el checksum.</param>
		public void GenerateChecksum (object o) {
			// Concat runs first and reads the current field values; the checksum field itself is
			// excluded from it.
			string concat = this.Concat (o);

			char[] chrs = concat.ToCharArray ();

			Type type = o.GetType ();
			// Only a non-public instance field named exactly checksum on the runtime type is
			// found; private fields declared in base classes are not returned by this lookup.
			FieldInfo fld = type.GetField ("checksum", BindingFlags.NonPublic | BindingFlags.Instance);
			// Without such a field the object is left unchanged and no error is raised.
			if (fld == null) {
				return;
			}
			// Because encryption is randomized, calling this twice stores different strings for
			// the same data; Checksum accepts either, since it compares decrypted text.
			fld.SetValue (o, this.Encrypt (new string(chrs)));
		}

		/// <Summary>
		/// Determina si el checksum guardado en un objeto es válido o no.
		/// </Summary>
		/// <param name="o">Objeto a comprobar.</param>
		/// <returns>True si el checksum es correcto, false en caso contrario.</returns>
		public bool Checksum (object o) {
			// Disabled checks pass without touching the object, so even objects that lack a
			// checksum field return true.
			if (!checksumEnabled) {
				return true;
			}

			Type type = o.GetType ();
			FieldInfo fld = type.GetField ("checksum", BindingFlags.NonPublic | BindingFlags.Instance);
			// Unlike GenerateChecksum, a missing checksum field counts as a failure here.
			if (fld == null) {
				return false;
			}

			object checksumObj = fld.GetValue (o);
			// An unset field becomes an empty string, which Decrypt returns as is; it then matches
			// only when Concat is also empty, that is, when no field qualifies.
			string checksum = (checksumObj == null) ? string.Empty : checksumObj.ToString ();
			char[] chrs = this.Decrypt (checksum).ToCharArray ();

			string concat = this.Concat (o);

			// Plaintext is compared instead of re-encrypting, because PKCS#1 v1.5 output differs
			// on every call.
			return concat.Equals (new string (chrs));
		}

		/// <Summary>
		/// Habilita o deshabilita el uso del checksum. Si no esta habilitado, se retorna como válido cualquiera que sea verificado.
		/// </Summary>
		/// <param name="b">Boolean con valor de habilitación.</param>
		public void SetChecksumEnabled (bool b) {
			// Takes effect for checks made after the call; GenerateChecksum ignores this flag and
			// keeps writing checksums.
			this.checksumEnabled = b;
		}

		/// <Summary>
		/// Obtiene la concatenación de todos los campos del objeto salvo el usado para el checksum y los campos que correspondan a claves primarias que no sean ajenas.
		/// </Summary>
		/// <param name="o">Object.</param>
		/// <returns>String con la concatenación.</returns>
		public string Concat(object o) {
			// Each qualifying value is followed by a bar, so values 5, null and "x" give "5||x|";
			// null and an empty string produce the same text.
			string concat = string.Empty;
			Type type = o.GetType ();
			// Only non-public instance fields of the runtime type are read, in the order
			// reflection returns them; GenerateChecksum and Checksum must see the same order for a
			// match.
			foreach (FieldInfo info in type.GetFields(BindingFlags.NonPublic | BindingFlags.Instance)) {
				if ("checksum".Equals (info.Name)) {
					continue;
				}
				// Attributes are looked up with inheritance enabled, and only the first one found
				// is consulted.
				Persistence.DBField[] attributesArray = (Persistence.DBField[]) info.GetCustomAttributes (typeof(Persistence.DBField), true);
				// Fields without DBField are skipped, as are primary keys that are not also
				// foreign keys; a primary key marked Foreign is kept.
				if (attributesArray.Length == 0 || (attributesArray [0].Primary && !attributesArray [0].Foreign)) {
					continue;
				}
				object val = info.GetValue (o);
				// Values go through ToString, so their text form, not their raw data, is what the
				// checksum covers.
				string valStr = (val == null) ? string.Empty : val.ToString ();
				concat = concat + valStr + "|";
			}

			// First fold: text over 85 characters is XORed onto its first 85 characters in
			// round-robin order. For a 200-character string, characters 85 to 169 land on
			// positions 0 to 84 and characters 170 to 199 land again on positions 0 to 29, leaving
			// exactly 85 characters.
			if (concat.Length > 85) {
				char[] chrs = concat.Substring (0, 85).ToCharArray ();
				for (int i = 85; i < concat.Length; i++) {
					chrs [i % 85] = (char) (chrs[i % 85] ^ concat[i]);
				}

				concat = new string (chrs);
			}

			// 85 characters can still exceed 85 UTF-8 bytes when any of them, original or produced
			// by the XOR, is outside ASCII, so a second fold works on the bytes.
			if (Encoding.UTF8.GetByteCount (concat) > 85) {
				byte[] bytes = Encoding.UTF8.GetBytes (concat);
				// 63 bytes become 84 Base64 characters, all ASCII, which stays under the 85-byte
				// limit Encrypt has with the 768-bit key.
				byte[] folded = new byte[63];
				for (int i = 0; i < bytes.Length; i++) {
					// Each byte is XORed into slot i % 63, so bytes 0, 63 and 126 all combine into
					// slot 0.
					folded [i % 63] ^= bytes [i];
				}

				concat = System.Convert.ToBase64String (folded);
			}
		
			// Text of at most 85 characters whose UTF-8 form is at most 85 bytes comes back
			// exactly as built, trailing bar included.
			return concat;
		}
		
		/// <summary>
		/// Switches to a 2048-bit key set; values and checksums encrypted under the other key set
		/// can no longer be decrypted after this call, and Concat still folds to 85 bytes.
		/// </summary>
		public void SetupEncryptionKey_1_0_2() {
			this.keySize = 2048;

			this.publicKeyInfo = new RSAParameters();
			this.publicKeyInfo.Modulus = new byte[] { 198, 74, 111, 42, 4, 111, 23, 127, 54, 157, 206, 68, 207, 34, 201, 188, 4, 223, 227, 126, 89, 105, 210, 193, 95, 178, 73, 1, 140, 2, 67, 11, 79, 70, 84, 240, 121, 144, 188, 83, 20, 46, 3, 195, 226, 235, 245, 150, 235, 167, 14, 101, 185, 138, 191, 182, 148, 115, 49, 114, 96, 32, 96, 6, 58, 150, 6, 39, 251, 8, 214, 188, 56, 133, 218, 241, 154, 203, 32, 33, 76, 219, 189, 73, 92, 47, 184, 122, 144, 217, 227, 168, 99, 153, 55, 255, 162, 177, 106, 172, 113, 245, 79, 178, 58, 162, 87, 72, 236, 196, 236, 212, 116, 77, 87, 132, 117, 159, 97, 243, 50, 22, 122, 130, 194, 252, 14, 250, 8, 191, 61, 208, 245, 166, 227, 123, 167, 102, 217, 135, 200, 16, 252, 58, 223, 137, 185, 243, 151, 42, 45, 170, 71, 212, 182, 128, 63, 33, 46, 101, 253, 211, 252, 219, 224, 228, 255, 53, 79, 162, 75, 62, 125, 89, 57, 103, 181, 143, 44, 192, 228, 2, 27, 8, 240, 203, 49, 76, 124, 178, 187, 54, 237, 64, 173, 202, 84, 206, 251, 85, 24, 89, 7, 88, 160, 225, 250, 62, 84, 196, 16, 231, 84, 13, 193, 145, 142, 112, 88, 153, 42, 223, 154, 250, 196, 223, 63, 2, 39, 237, 108, 150, 57, 99, 229, 8, 93, 121, 37, 224, 84, 144, 130, 203, 233, 49, 169, 123, 16, 98, 77, 165, 178, 188, 119, 73 };
			this.publicKeyInfo.Exponent = new byte[] {1, 0, 1};

			this.privateKeyInfo = new RSAParameters();
			this.privateKeyInfo.Modulus = new byte[] { 198, 74, 111, 42, 4, 111, 23, 127, 54, 157, 206, 68, 207, 34, 201, 188, 4, 223, 227, 126, 89, 105, 210, 193, 95, 178, 73, 1, 140, 2, 67, 11, 79, 70, 84, 240, 121, 144, 188, 83, 20, 46, 3, 195, 226, 235, 245, 150, 235, 167, 14, 101, 185, 138, 191, 182, 148, 115, 49, 114, 96, 32, 96, 6, 58, 150, 6, 39, 251, 8, 214, 188, 56, 133, 218, 241, 154, 203, 32, 33, 76, 219, 189, 73, 92, 47, 184, 122, 144, 217, 227, 168, 99, 153, 55, 255, 162, 177, 106, 172, 113, 245, 79, 178, 58, 162, 87, 72, 236, 196, 236, 212, 116, 77, 87, 132, 117, 159, 97, 243, 50, 22, 122, 130, 194, 252, 14, 250, 8, 191, 61, 208, 245, 166, 227, 123, 167, 102, 217, 135, 200, 16, 252, 58, 223, 137, 185, 243, 151, 42, 45, 170, 71, 212, 182, 128, 63, 33, 46, 101, 253, 211, 252, 219, 224, 228, 255, 53, 79, 162, 75, 62, 125, 89, 57, 103, 181, 143, 44, 192, 228, 2, 27, 8, 240, 203, 49, 76, 124, 178, 187, 54, 237, 64, 173, 202, 84, 206, 251, 85, 24, 89, 7, 88, 160, 225, 250, 62, 84, 196, 16, 231, 84, 13, 193, 145, 142, 112, 88, 153, 42, 223, 154, 250, 196, 223, 63, 2, 39, 237, 108, 150, 57, 99, 229, 8, 93, 121, 37, 224, 84, 144, 130, 203, 233, 49, 169, 123, 16, 98, 77, 165, 178, 188, 119, 73 };
			this.privateKeyInfo.Exponent = new byte[] {1, 0, 1};
			this.privateKeyInfo.D = new byte[] { 49, 57, 87, 33, 58, 26, 141, 221, 177, 164, 57, 9, 81, 214, 83, 248, 13, 201, 186, 130, 170, 21, 160, 17, 10, 253, 138, 44, 13, 34, 158, 156, 23, 32, 225, 131, 20, 218, 126, 53, 173, 131, 194, 193, 132, 250, 136, 107, 223, 178, 7, 219, 238, 212, 103, 197, 30, 82, 254, 74, 99, 92, 134, 25, 229, 191, 74, 101, 240, 102, 128, 80, 23, 67, 251, 87, 16, 211, 45, 245, 182, 75, 178, 80, 156, 198, 231, 231, 221, 63, 137, 201, 74, 120, 69, 179, 123, 34, 201, 213, 103, 48, 187, 137, 6, 15, 56, 213, 204, 153, 18, 37, 167, 125, 111, 165, 93, 65, 164, 162, 39, 163, 246, 227, 177, 29, 187, 101, 156, 88, 32, 8, 152, 134, 209, 137, 136, 196, 60, 145, 130, 88, 54, 169, 54, 2, 207, 186, 184, 142, 205, 69, 111, 53, 5, 217, 46, 144, 180, 1, 64, 245, 5, 178, 69, 134, 218, 2, 208, 233, 10, 251, 225, 12, 23, 150, 111, 243, 210, 232, 115, 251, 105, 6, 173, 170, 162, 53, 137, 127, 250, 223, 182, 47, 85, 41, 15, 5, 166, 220, 82, 8, 78, 49, 34, 65, 162, 98, 91, 206, 149, 154, 34, 251, 247, 203, 202, 183, 147, 21, 60, 66, 20, 1, 24, 46, 237, 252, 178, 97, 71, 245, 74, 62, 115, 60, 194, 160, 142, 107, 211, 247, 23, 63, 118, 251, 172, 250, 70, 148, 99, 5, 126, 170, 191, 209 };
			this.privateKeyInfo.P = new byte[] { 241, 80, 173, 166, 45, 30, 57, 35, 50, 21, 70, 200, 2, 152, 132, 179, 176, 60, 87, 31, 165, 166, 134, 73, 140, 221, 89, 155, 197, 99, 94, 108, 62, 83, 5, 178, 135, 199, 11, 48, 22, 1, 229, 46, 117, 60, 75, 56, 21, 55, 54, 191, 151, 16, 149, 140, 140, 250, 208, 70, 223, 103, 23, 57, 47, 222, 227, 169, 61, 30, 127, 248, 84, 30, 197, 247, 163, 4, 20, 20, 180, 174, 131, 153, 10, 212, 208, 87, 78, 179, 90, 81, 55, 46, 50, 195, 76, 190, 71, 219, 241, 210, 189, 56, 162, 27, 38, 136, 124, 122, 173, 70, 46, 163, 228, 1, 97, 40, 74, 175, 150, 59, 40, 28, 145, 184, 195, 93 };
			this.privateKeyInfo.Q = new byte[] { 210, 91, 128, 103, 147, 135, 196, 122, 0, 96, 91, 250, 95, 29, 168, 85, 46, 196, 85, 154, 12, 85, 193, 150, 226, 92, 82, 20, 57, 227, 137, 123, 64, 91, 101, 9, 155, 48, 46, 159, 219, 204, 93, 124, 239, 173, 34, 195, 252, 196, 254, 123, 108, 211, 91, 64, 36, 201, 225, 216, 105, 60, 6, 111, 222, 56, 158, 197, 158, 152, 11, 236, 163, 44, 91, 130, 47, 184, 104, 59, 95, 53, 52, 139, 233, 156, 185, 102, 229, 234, 32, 45, 159, 3, 255, 146, 191, 100, 236, 148, 183, 50, 189, 60, 58, 135, 28, 164, 50, 204, 50, 17, 223, 130, 107, 27, 112, 126, 129, 109, 231, 201, 126, 218, 23, 190, 16, 221 };
			this.privateKeyInfo.DP = new byte[] { 95, 229, 171, 220, 105, 249, 164, 195, 51, 215, 248, 180, 235, 51, 41, 41, 47, 84, 11, 91, 108, 60, 237, 8, 181, 142, 17, 90, 49, 234, 247, 79, 20, 197, 113, 114, 45, 59, 16, 91, 31, 163, 201, 43, 217, 51, 8, 193, 84, 205, 8, 88, 194, 243, 184, 58, 142, 155, 237, 192, 252, 110, 191, 111, 222, 114, 57, 14, 188, 87, 46, 139, 197, 2, 37, 177, 239, 122, 99, 112, 135, 13, 3, 7, 2, 162, 231, 216, 138, 82, 4, 6, 90, 99, 101, 144, 239, 34, 126, 244, 12, 249, 174, 112, 159, 27, 35, 9, 2, 78, 206, 37, 33, 203, 199, 132, 52, 212, 10, 58, 20, 253, 149, 71, 37, 49, 195, 145 };
			this.privateKeyInfo.DQ = new byte[] { 42, 109, 46, 14, 181, 224, 178, 45, 241, 25, 126, 51, 151, 47, 130, 29, 252, 26, 185, 49, 34, 191, 193, 21, 207, 125, 211, 72, 37, 12, 209, 83, 188, 125, 50, 121, 167, 133, 38, 66, 51, 176, 154, 66, 114, 140, 182, 240, 84, 112, 222, 234, 193, 222, 55, 15, 78, 220, 48, 226, 215, 6, 182, 61, 165, 210, 65, 163, 150, 3, 16, 148, 159, 172, 120, 160, 95, 67, 144, 50, 57, 87, 159, 203, 128, 72, 141, 212, 69, 22, 221, 122, 150, 17, 214, 96, 32, 158, 24, 97, 62, 57, 203, 148, 244, 49, 0, 3, 214, 2, 253, 46, 65, 168, 42, 54, 20, 144, 79, 70, 125, 115, 84, 84, 100, 105, 127, 57 };
			this.privateKeyInfo.InverseQ = new byte[] { 116, 145, 55, 209, 6, 223, 189, 181, 214, 41, 192, 157, 84, 244, 248, 195, 75, 219, 51, 121, 78, 154, 33, 135, 104, 193, 224, 225, 197, 92, 100, 95, 232, 138, 176, 221, 60, 136, 128, 75, 39, 113, 38, 143, 146, 74, 50, 247, 153, 177, 190, 60, 102, 64, 227, 181, 238, 184, 76, 113, 3, 90, 44, 30, 190, 170, 45, 189, 156, 80, 20, 152, 231, 165, 243, 144, 228, 216, 158, 183, 198, 22, 191, 178, 15, 1, 177, 199, 139, 194, 4, 178, 230, 29, 182, 225, 66, 140, 126, 77, 81, 153, 6, 60, 162, 134, 225, 243, 187, 99, 179, 12, 163, 75, 216, 24, 54, 52, 204, 169, 53, 33, 29, 206, 90, 212, 169, 87 };

			// Replaces the shared provider with one holding the full private key; Decrypt uses it
			// from here on.
			this.rsa = new RSACryptoServiceProvider();	
			this.rsa.KeySize = this.keySize;
			this.rsa.ImportParameters(this.privateKeyInfo);
		}

		/// <summary>
		/// The constructor calls this, so this 768-bit set is active unless
		/// SetupEncryptionKey_1_0_2 runs later.
		/// </summary>
		public void SetupEncryptionKey_1_1() {
			this.keySize = 768;

			this.publicKeyInfo = new RSAParameters();
			this.publicKeyInfo.Modulus = new byte[] { 182, 17, 163, 137, 141, 44, 208, 25, 197, 166, 58, 66, 114, 86, 140, 214, 227, 35, 49, 1, 171, 217, 243, 11, 191, 114, 132, 219, 7, 94, 64, 20, 47, 164, 122, 227, 9, 174, 20, 61, 179, 112, 56, 69, 107, 218, 219, 141, 112, 195, 63, 115, 202, 116, 113, 251, 109, 35, 124, 120, 207, 215, 101, 167, 245, 147, 54, 140, 122, 182, 56, 248, 83, 42, 210, 217, 91, 137, 70, 55, 235, 160, 75, 68, 48, 219, 33, 101, 133, 53, 92, 27, 255, 217, 135, 41 };
			this.publicKeyInfo.Exponent = new byte[] {1, 0, 1};

			this.privateKeyInfo = new RSAParameters();
			this.privateKeyInfo.Modulus = new byte[] { 182, 17, 163, 137, 141, 44, 208, 25, 197, 166, 58, 66, 114, 86, 140, 214, 227, 35, 49, 1, 171, 217, 243, 11, 191, 114, 132, 219, 7, 94, 64, 20, 47, 164, 122, 227, 9, 174, 20, 61, 179, 112, 56, 69, 107, 218, 219, 141, 112, 195, 63, 115, 202, 116, 113, 251, 109, 35, 124, 120, 207, 215, 101, 167, 245, 147, 54, 140, 122, 182, 56, 248, 83, 42, 210, 217, 91, 137, 70, 55, 235, 160, 75, 68, 48, 219, 33, 101, 133, 53, 92, 27, 255, 217, 135, 41 };
			this.privateKeyInfo.Exponent = new byte[] {1, 0, 1};
			this.privateKeyInfo.D = new byte[] { 98, 252, 158, 12, 23, 220, 40, 92, 10, 176, 128, 118, 69, 209, 182, 138, 210, 60, 252, 212, 234, 200, 249, 50, 6, 233, 77, 64, 3, 246, 131, 34, 54, 112, 215, 122, 254, 117, 77, 125, 234, 67, 245, 228, 16, 106, 145, 248, 158, 115, 58, 139, 16, 193, 218, 59, 206, 14, 215, 234, 251, 212, 246, 9, 146, 142, 254, 190, 57, 6, 23, 120, 160, 242, 103, 159, 181, 171, 167, 231, 211, 193, 81, 44, 214, 241, 186, 15, 84, 236, 211, 235, 182, 16, 88, 253 };
			this.privateKeyInfo.P = new byte[] { 218, 136, 53, 219, 112, 96, 251, 20, 95, 19, 100, 121, 91, 67, 252, 214, 134, 40, 180, 36, 87, 121, 6, 243, 251, 124, 230, 175, 47, 164, 195, 58, 82, 175, 201, 242, 145, 215, 75, 76, 149, 135, 175, 44, 230, 150, 110, 243 };
			this.privateKeyInfo.Q = new byte[] { 213, 72, 253, 133, 202, 158, 94, 13, 142, 82, 9, 28, 191, 217, 212, 2, 196, 198, 39, 237, 119, 129, 188, 0, 143, 112, 165, 150, 139, 79, 139, 200, 2, 62, 209, 201, 118, 69, 250, 169, 3, 34, 50, 240, 173, 239, 144, 115 };
			this.privateKeyInfo.DP = new byte[] { 156, 95, 187, 170, 58, 208, 42, 218, 120, 238, 55, 135, 95, 119, 87, 5, 107, 26, 213, 76, 236, 10, 254, 158, 183, 230, 184, 107, 195, 123, 242, 247, 89, 19, 209, 62, 114, 125, 204, 180, 16, 139, 247, 29, 250, 34, 203, 97 };
			this.privateKeyInfo.DQ = new byte[] { 163, 147, 186, 84, 221, 68, 62, 144, 25, 2, 19, 217, 7, 206, 241, 138, 58, 14, 91, 219, 5, 87, 235, 175, 102, 83, 151, 187, 241, 22, 77, 247, 84, 185, 135, 62, 2, 198, 194, 234, 210, 235, 108, 180, 40, 66, 94, 191 };
			this.privateKeyInfo.InverseQ = new byte[] { 139, 130, 140, 69, 176, 151, 87, 69, 183, 12, 1, 26, 11, 249, 185, 224, 108, 168, 233, 188, 26, 87, 170, 142, 207, 62, 46, 107, 168, 107, 100, 44, 143, 69, 237, 58, 79, 188, 98, 240, 111, 177, 112, 28, 86, 11, 42, 1 };

			// As in the 2048-bit setup, a later call to either setup method overrides this
			// provider.
			this.rsa = new RSACryptoServiceProvider();	
			this.rsa.KeySize = this.keySize;
			this.rsa.ImportParameters(this.privateKeyInfo);
		}
	}
}
