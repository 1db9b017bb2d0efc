using System;
using System.Reflection;

namespace RenreTo.Persistence {
	/// <summary>
	/// Guarda una referencia a un campo de la clase de negocio y sus anotaciones como DBField.
	/// </summary>
	public class DBFieldMetadata {
		/// <summary>
		/// Campo al que pertenece esta meta-información.
		/// </summary>
		private FieldInfo field;

		/// <summary>
		/// Nombre del campo en la tabla.
		/// </summary>
		private string name;

		/// <summary>
		/// Tipo del campo en la tabla.
		/// </summary>
		private string dbType;

		/// <summary>
		/// Indica si se permiten valores nulos.
		/// </summary>
		private bool nullable;

		/// <summary>
		/// Valor por defecto.
		/// </summary>
		private object defaultValue;

		/// <summary>
		/// Indica si es clave primaria.
		/// </summary>
		private bool primary;

		/// <summary>
		/// Indica si se autoincrementa.
		/// </summary>
		private bool autoincremental;

		/// <summary>
		/// Indica si está indexado.
		/// </summary>
		private bool indexed;

		/// <summary>
		/// Indica si es único.
		/// </summary>
		private bool unique;

		/// <summary>
		/// True when the field carries NonEncryptable. Find then reads the column through its plain
		/// path, even on an encrypted database.
		/// </summary>
		private bool nonEncrypted;

		/// <summary>
		/// Constructor de un meta-campo.
		/// </summary>
		/// <param name="field">Campo al que hace referencia.</param>
		/// <param name="name">Nombre en la tabla.</param>
		/// <param name="dbType">Tipo en la tabla</param>
		/// <param name="nullable">¿Permite valores nulos?</param>
		/// <param name="defaultValue">Valor por defecto.</param>
		/// <param name="primary">¿Es clave primaria?</param>
		/// <param name="autoincremental">¿Es autoincremental?</param>
		/// <param name="indexed">¿Esta indexado?</param>
		/// <param name="unique">¿Es único?</param>
		public DBFieldMetadata(FieldInfo field, string name, string dbType, bool nullable, object defaultValue, bool primary, bool autoincremental, bool indexed, bool unique) {
			// field must not be null, because the NonEncryptable lookup below reads it.
			this.field = field;
			this.name = name;
			this.dbType = dbType;
			this.nullable = nullable;
			this.defaultValue = defaultValue;
			this.primary = primary;
			this.autoincremental = autoincremental;
			this.indexed = indexed;
			this.unique = unique;
			this.nonEncrypted = (this.field.GetCustomAttributes (typeof(NonEncryptable), true).Length > 0);
		}

		public FieldInfo Field {
			get { return this.field; }
		}

		/// <summary>
		/// This column name is used in every statement and when reading rows. Find also treats a
		/// column named id as never encrypted.
		/// </summary>
		public string Name {
			get { return this.name; }
		}

		public string DBType {
			get { return this.dbType; }
		}

		public bool Nullable {
			get { return this.nullable; }
		}

		public object DefaultValue {
			get { return this.defaultValue; }
		}

		public bool Primary {
			get { return this.primary; }
		}

		public bool Autoincremental {
			get { return this.autoincremental; }
		}

		public bool Indexed {
			get { return this.indexed; }
		}

		public bool Unique {
			get { return this.unique; }
		}

		public bool NonEncrypted {
			get { return this.nonEncrypted; }
		}
	}
}
