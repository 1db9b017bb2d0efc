using System;

namespace RenreTo.Persistence {
	/// <summary>
	/// Marca un campo que se guarda sin cifrar aunque la base de datos este cifrada.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class NonEncryptable : Attribute {
	}
}
