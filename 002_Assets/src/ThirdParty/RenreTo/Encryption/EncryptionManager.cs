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
		private RSACryptoServiceProvider rsa;
		private RSAParameters publicKeyInfo;
		private RSAParameters privateKeyInfo;
		private int keySize;
		private bool checksumEnabled;

		/// <Summary>
		/// Constructor
		/// </Summary>
		public EncryptionManager() {
			checksumEnabled = true;
			this.SetupEncryptionKey_1_1();
		}
		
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
			if (string.IsNullOrEmpty(dataToEncrypt)) {
				return dataToEncrypt;
			}

			RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();		
			rsa.KeySize = this.keySize;
			rsa.ImportParameters(this.publicKeyInfo);           
			
			byte[] byteText = Encoding.UTF8.GetBytes(dataToEncrypt);

			byte[] cypherText = rsa.Encrypt(byteText, false);

			return System.Convert.ToBase64String(cypherText);
		}

		/// <Summary>
		/// Desencripta el string usando la clave privada.
		/// </Summary>
		/// <param name="dataToDecrypt">String a desencriptar</param>
		/// <returns>String desencryptado.</returns>
		public string Decrypt(string dataToDecrypt) {
			if (string.IsNullOrEmpty(dataToDecrypt)) {
				return dataToDecrypt;
			}

			byte[] cypherText = System.Convert.FromBase64String(dataToDecrypt);		
																					
			byte[] decryptedText = this.rsa.Decrypt(cypherText, false);

			return Encoding.UTF8.GetString(decryptedText);
		}

		/// <Summary>
		/// Genera el checksum de un objeto y lo guarda en el campo checksum del mismo.
		/// </Summary>
		/// <param name="o">El objeto sobre el que se genera el checksum.</param>
		public void GenerateChecksum (object o) {
			string concat = this.Concat (o);

			char[] chrs = concat.ToCharArray ();

			Type type = o.GetType ();
			FieldInfo fld = type.GetField ("checksum", BindingFlags.NonPublic | BindingFlags.Instance);
			if (fld == null) {
				return;
			}
			fld.SetValue (o, this.Encrypt (new string(chrs)));
		}

		/// <Summary>
		/// Determina si el checksum guardado en un objeto es válido o no.
		/// </Summary>
		/// <param name="o">Objeto a comprobar.</param>
		/// <returns>True si el checksum es correcto, false en caso contrario.</returns>
		public bool Checksum (object o) {
			if (!checksumEnabled) {
				return true;
			}

			Type type = o.GetType ();
			FieldInfo fld = type.GetField ("checksum", BindingFlags.NonPublic | BindingFlags.Instance);
			if (fld == null) {
				return false;
			}

			object checksumObj = fld.GetValue (o);
			string checksum = (checksumObj == null) ? string.Empty : checksumObj.ToString ();
			char[] chrs = this.Decrypt (checksum).ToCharArray ();

			string concat = this.Concat (o);

			return concat.Equals (new string (chrs));
		}

		/// <Summary>
		/// Habilita o deshabilita el uso del checksum. Si no esta habilitado, se retorna como válido cualquiera que sea verificado.
		/// </Summary>
		/// <param name="b">Boolean con valor de habilitación.</param>
		public void SetChecksumEnabled (bool b) {
			this.checksumEnabled = b;
		}

		/// <Summary>
		/// Obtiene la concatenación de todos los campos del objeto salvo el usado para el checksum y los campos que correspondan a claves primarias que no sean ajenas.
		/// </Summary>
		/// <param name="o">Object.</param>
		/// <returns>String con la concatenación.</returns>
		public string Concat(object o) {
			string concat = string.Empty;
			Type type = o.GetType ();
			foreach (FieldInfo info in type.GetFields(BindingFlags.NonPublic | BindingFlags.Instance)) {
				if ("checksum".Equals (info.Name)) {
					continue;
				}
				Persistence.DBField[] attributesArray = (Persistence.DBField[]) info.GetCustomAttributes (typeof(Persistence.DBField), true);
				if (attributesArray.Length == 0 || (attributesArray [0].Primary && !attributesArray [0].Foreign)) {
					continue;
				}
				object val = info.GetValue (o);
				string valStr = (val == null) ? string.Empty : val.ToString ();
				concat = concat + valStr + "|";
			}

			if (concat.Length > 85) {
				char[] chrs = concat.Substring (0, 85).ToCharArray ();
				for (int i = 85; i < concat.Length; i++) {
					chrs [i % 85] = (char) (chrs[i % 85] ^ concat[i]);
				}

				concat = new string (chrs);
			}
		
			return concat;
		}
		
		public void SetupEncryptionKey_1_0_2() {
			this.keySize = 2048;

			this.publicKeyInfo = new RSAParameters();
			this.publicKeyInfo.Modulus = new byte[] { /* RSA_2048_MODULUS_PLACEHOLDER */ };
			this.publicKeyInfo.Exponent = new byte[] {1, 0, 1};

			this.privateKeyInfo = new RSAParameters();
			this.privateKeyInfo.Modulus = new byte[] { /* RSA_2048_MODULUS_PLACEHOLDER */ };
			this.privateKeyInfo.Exponent = new byte[] {1, 0, 1};
			this.privateKeyInfo.D = new byte[] { /* RSA_2048_PRIVATE_EXPONENT_PLACEHOLDER */ };

			this.rsa = new RSACryptoServiceProvider();	
			this.rsa.KeySize = this.keySize;
			this.rsa.ImportParameters(this.privateKeyInfo);
		}

		public void SetupEncryptionKey_1_1() {
			this.keySize = 768;

			this.publicKeyInfo = new RSAParameters();
			this.publicKeyInfo.Modulus = new byte[] { /* RSA_768_MODULUS_PLACEHOLDER */ };
			this.publicKeyInfo.Exponent = new byte[] {1, 0, 1};

			this.privateKeyInfo = new RSAParameters();
			this.privateKeyInfo.Modulus = new byte[] { /* RSA_768_MODULUS_PLACEHOLDER */ };
			this.privateKeyInfo.Exponent = new byte[] {1, 0, 1};
			this.privateKeyInfo.D = new byte[] { /* RSA_768_PRIVATE_EXPONENT_PLACEHOLDER */ };

			this.rsa = new RSACryptoServiceProvider();	
			this.rsa.KeySize = this.keySize;
			this.rsa.ImportParameters(this.privateKeyInfo);
		}
	}
}
