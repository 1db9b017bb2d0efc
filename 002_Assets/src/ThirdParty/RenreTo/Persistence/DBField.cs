using System;

namespace RenreTo.Persistence {
	/// <summary>
	/// Atributo aplicable sobre campos de clases. Se mapeará adecuadamente en la tabla.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class DBField : Attribute {
		/// <summary>
		/// Nombre del campo. Si no se especifica por parámetro se usará este.
		/// </summary>
		private string fieldName;

		/// <summary>
		/// Indica si se admiten valores nulos.
		/// </summary>
		private bool nullable;

		/// <summary>
		/// Indica si el campo es clave primaria.
		/// </summary>
		private bool primary;

		/// <summary>
		/// Indica si el campo se autoincrementa.
		/// </summary>
		private bool autoincremental;

		/// <summary>
		/// Indica si el campo está indexado.
		/// </summary>
		private bool indexed;

		/// <summary>
		/// Indica si el campo es único.
		/// </summary>
		private bool unique;

		/// <summary>
		/// Valor por defecto del campo.
		/// </summary>
		private object defaultValue;

		/// <summary>
		/// Indica si el campo es clave ajena.
		/// </summary>
		private bool foreign;

		/// <summary>
		/// Valor por defecto de la clase DBField.
		/// </summary>
		public DBField() {
			// Both constructors set the same defaults: nullable, and not primary, autoincrement,
			// indexed, unique or foreign, with no default value. An empty name makes Inspect use
			// the C# field name.
			this.fieldName = string.Empty;
			this.nullable = true;
			this.primary = false;
			this.autoincremental = false;
			this.indexed = false;
			this.unique = false;
			this.foreign = false;
		}

		/// <summary>
		/// Constructor que permite indicar un nombre específico.
		/// </summary>
		/// <param name="name">Nombre para la tabla que se va a crear.</param>
		public DBField(string name) {
			// A null or empty name also falls back to the C# field name.
			this.fieldName = name;
			this.nullable = true;
			this.primary = false;
			this.autoincremental = false;
			this.indexed = false;
			this.unique = false;
			this.foreign = false;
		}

		public object DefaultValue {
			get {
				return defaultValue;
			}
			set {
				defaultValue = value;
			}
		}

		public string FieldName {
			get { return this.fieldName; }
			set { this.fieldName = value; }
		}

		public bool Nullable {
			get { return this.nullable; }
			set { this.nullable = value; }
		}

		/// <summary>
		/// Primary keys are excluded from checksums unless Foreign is also set.
		/// </summary>
		public bool Primary {
			get { return this.primary; }
			set { this.primary = value; }
		}

		public bool Autoincremental {
			get { return this.autoincremental; }
			set { this.autoincremental = value; }
		}

		public bool Indexed {
			get { return this.indexed; }
			set { this.indexed = value; }
		}

		public bool Unique {
			get { return this.unique; }
			set { this.unique = value; }
		}

		public bool Foreign {
			get { return this.foreign; }
			set { this.foreign = value; }
		}
	}
}
