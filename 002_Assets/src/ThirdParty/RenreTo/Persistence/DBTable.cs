using System;

namespace RenreTo.Persistence {
	/// <summary>
	/// Atributo aplicable sobre clases. Se mapearán con una tabla.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class DBTable : Attribute {
		/// <summary>
		/// Nombre de la tabla. Si no se especifica por parámetro se usará este.
		/// </summary>
		private string tableName;

		/// <summary>
		/// Determina si se verifican los checksums de los datos o no.
		/// </summary>
		private bool hasSecurity;

		/// <summary>
		/// Valor por defecto para la clase DBTable.
		/// </summary>
		public DBTable() {
			// A null name makes Inspect use the class name.
			this.tableName = null;
			// Checksum verification is on unless a hasSecurity constructor turns it off. While it
			// is on, every non-empty Find of the class runs Checksum. That check fails for a class
			// without a non-public checksum field, and any failure deletes the database file and
			// quits.
			this.hasSecurity = true;
		}

		/// <summary>
		/// Constructor que permite indicar un nombre específico.
		/// </summary>
		/// <param name="name">Nombre para la tabla que se va a crear.</param>
		public DBTable(string name) {
			this.tableName = name;
			this.hasSecurity = true;
		}

		/// <summary>
		/// Constructor que permite indicar el uso de la verificación de checksums.
		/// </summary>
		/// <param name="hasSecurity">Indica si se verifican los checksums de los datos.</param>
		public DBTable(bool hasSecurity) {
			this.tableName = null;
			this.hasSecurity = hasSecurity;
		}

		/// <summary>
		/// Constructor que permite indicar un nombre específico.
		/// </summary>
		/// <param name="name">Nombre para la tabla que se va a crear.</param>
		/// <param name="hasSecurity">Indica si se verifican los checksums de los datos.</param>
		public DBTable(string name, bool hasSecurity) {
			this.tableName = name;
			this.hasSecurity = hasSecurity;
		}

		/// <summary>
		/// Getter del nombre de la tabla.
		/// </summary>
		/// <value>Nombre de la tabla.</value>
		public string TableName {
			get { return this.tableName; }
		}

		public bool HasSecurity {
			get { return this.hasSecurity; }
		}
	}
}
