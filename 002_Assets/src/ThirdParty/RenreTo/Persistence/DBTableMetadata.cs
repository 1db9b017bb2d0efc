using System;
using System.Collections.Generic;
using System.Globalization;
using RenreTo.Encryption;

namespace RenreTo.Persistence {
	/// <summary>
	/// Meta-información de una tabla: sus campos y las sentencias SQL que la crean y modifican.
	/// </summary>
	public class DBTableMetadata {
		/// <summary>
		/// Nombre de la tabla.
		/// </summary>
		private string tableName;

		/// <summary>
		/// Indica si las filas llevan checksum.
		/// </summary>
		private bool hasSecurity;

		/// <summary>
		/// Campos de la tabla.
		/// </summary>
		private List<DBFieldMetadata> fields;

		/// <summary>
		/// Indica si los valores se guardan cifrados.
		/// </summary>
		public bool isEncrypted;

		/// <summary>
		/// Constructor de la meta-información de una tabla.
		/// </summary>
		/// <param name="tableName">Nombre de la tabla.</param>
		/// <param name="hasSecurity">¿Se verifican los checksums?</param>
		public DBTableMetadata(string tableName, bool hasSecurity) {
			this.tableName = tableName;
			this.hasSecurity = hasSecurity;
			this.fields = new List<DBFieldMetadata>();
			this.isEncrypted = false;
		}

		public string TableName {
			get { return this.tableName; }
		}

		public bool HasSecurity {
			get { return this.hasSecurity; }
		}

		public IEnumerable<DBFieldMetadata> Fields {
			get { return this.fields; }
		}

		public void AddField(DBFieldMetadata field) {
			this.fields.Add(field);
		}

		/// <summary>
		/// Sentencia de creación de la tabla (si no existe) y de sus índices.
		/// </summary>
		public string GetCreateTableStatement() {
			List<string> primaries = this.fields.FindAll(f => f.Primary).ConvertAll(f => Quote(f.Name));
			List<string> columns = new List<string>();
			foreach (DBFieldMetadata field in this.fields) {
				string column = Quote(field.Name) + " " + field.DBType;
				if (field.Primary && primaries.Count == 1) {
					column += " PRIMARY KEY" + (field.Autoincremental ? " AUTOINCREMENT" : string.Empty);
				}
				if (!field.Nullable) {
					column += " NOT NULL";
				}
				if (field.Unique) {
					column += " UNIQUE";
				}
				columns.Add(column);
			}
			if (primaries.Count > 1) {
				columns.Add("PRIMARY KEY (" + string.Join(", ", primaries) + ")");
			}

			string sql = "CREATE TABLE IF NOT EXISTS " + Quote(this.tableName) + " (" + string.Join(", ", columns) + ");";
			foreach (DBFieldMetadata field in this.fields.FindAll(f => f.Indexed)) {
				sql += " CREATE INDEX IF NOT EXISTS " + Quote(this.tableName + "_" + field.Name) + " ON " + Quote(this.tableName) + " (" + Quote(field.Name) + ");";
			}
			return sql;
		}

		/// <summary>
		/// Sentencia de inserción del objeto. Una clave autoincremental a 0 se deja fuera para que la base de datos la asigne.
		/// </summary>
		public string GetInsertStatement(object o) {
			this.SignIfSecured(o);
			List<string> columns = new List<string>();
			List<string> values = new List<string>();
			foreach (DBFieldMetadata field in this.fields) {
				if (field.Autoincremental && Convert.ToInt32(field.Field.GetValue(o)) == 0) {
					continue;
				}
				columns.Add(Quote(field.Name));
				values.Add(this.GetValue(field, o));
			}
			return "INSERT INTO " + Quote(this.tableName) + " (" + string.Join(", ", columns) + ") VALUES (" + string.Join(", ", values) + ");";
		}

		/// <summary>
		/// Sentencia de actualización del objeto por su clave primaria.
		/// </summary>
		public string GetUpdateStatement(object o) {
			this.SignIfSecured(o);
			List<string> assignments = new List<string>();
			foreach (DBFieldMetadata field in this.fields) {
				if (!field.Primary) {
					assignments.Add(Quote(field.Name) + " = " + this.GetValue(field, o));
				}
			}
			return "UPDATE " + Quote(this.tableName) + " SET " + string.Join(", ", assignments) + this.GetWhereByPrimaryKey(o) + ";";
		}

		/// <summary>
		/// Sentencia de borrado del objeto por su clave primaria.
		/// </summary>
		public string GetDeleteStatement(object o) {
			return "DELETE FROM " + Quote(this.tableName) + this.GetWhereByPrimaryKey(o) + ";";
		}

		private string GetWhereByPrimaryKey(object o) {
			List<string> conditions = new List<string>();
			foreach (DBFieldMetadata field in this.fields) {
				if (field.Primary) {
					conditions.Add(Quote(field.Name) + " = " + ToSql(field.Field.GetValue(o)));
				}
			}
			return " WHERE " + string.Join(" AND ", conditions);
		}

		/// <summary>
		/// Genera el checksum de la fila si la tabla tiene seguridad.
		/// </summary>
		private void SignIfSecured(object o) {
			if (this.hasSecurity) {
				EncryptionManager.Instance.GenerateChecksum(o);
			}
		}

		/// <summary>
		/// Valor SQL de un campo, cifrado si procede (salvo id y campos NonEncryptable).
		/// </summary>
		private string GetValue(DBFieldMetadata field, object o) {
			object value = field.Field.GetValue(o);
			if (this.isEncrypted && !field.Name.Equals("id") && !field.NonEncrypted && value != null) {
				return ToSql(EncryptionManager.Instance.Encrypt(value is bool ? ((bool) value ? "1" : "0") : ToText(value)));
			}
			return ToSql(value);
		}

		private static string ToSql(object value) {
			if (value == null) {
				return "NULL";
			}
			if (value is string) {
				return "'" + ((string) value).Replace("'", "''") + "'";
			}
			if (value is bool) {
				return (bool) value ? "1" : "0";
			}
			return ToText(value);
		}

		private static string ToText(object value) {
			if (value is Enum) {
				return Convert.ToInt32(value).ToString(CultureInfo.InvariantCulture);
			}
			if (value is float) {
				return ((double) (float) value).ToString("R", CultureInfo.InvariantCulture);
			}
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		private static string Quote(string name) {
			return "\"" + name + "\"";
		}
	}
}
