using System;
using System.Globalization;

namespace RenreTo.Persistence {
	/// <summary>
	/// Conversión entre los tipos de C# y los de la base de datos.
	/// </summary>
	public static class DBTypes {
		/// <summary>
		/// ¿Se puede guardar un campo de este tipo?
		/// </summary>
		public static bool IsConvertible(Type type) {
			return type == typeof(int) || type == typeof(string) || type == typeof(float) || type == typeof(bool) || type.IsEnum;
		}

		/// <summary>
		/// Tipo de la columna para un tipo de C#.
		/// </summary>
		public static string ConvertType(Type type) {
			if (type == typeof(string)) {
				return "TEXT";
			}
			if (type == typeof(float)) {
				return "REAL";
			}
			return "INTEGER";
		}

		/// <summary>
		/// Convierte un valor leído de la base de datos al tipo del campo. El NULL de SQL llega como -1 y da el valor vacío del tipo.
		/// </summary>
		public static object ConvertFromDB(object value, Type type) {
			bool isNull = value is int && (int) value == -1;
			if (type == typeof(string)) {
				return isNull ? string.Empty : Convert.ToString(value, CultureInfo.InvariantCulture);
			}
			if (isNull || (value is string && ((string) value).Length == 0)) {
				return Activator.CreateInstance(type);
			}
			if (type == typeof(bool)) {
				string text = Convert.ToString(value, CultureInfo.InvariantCulture);
				return text.Equals("1") || text.Equals("true", StringComparison.OrdinalIgnoreCase);
			}
			if (type.IsEnum) {
				return Enum.ToObject(type, Convert.ToInt32(value, CultureInfo.InvariantCulture));
			}
			return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}
	}
}
