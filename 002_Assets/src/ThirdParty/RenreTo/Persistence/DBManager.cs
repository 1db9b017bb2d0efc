using System;
using System.Collections.Generic;
using System.Reflection;
using Mono.Data.Sqlite;
using UnityEngine;
using RenreTo.Encryption;
using Fusion.Concurrency;
using System.IO;
using System.Text.RegularExpressions;

namespace RenreTo.Persistence {
	/// <summary>
	/// Gestiona la base de datos.
	/// </summary>
	public class DBManager {
		/// <summary>
		/// Meta-información de las tablas disponibles.
		/// </summary>
		private Dictionary<Type, DBTableMetadata> metadata;

		/// <summary>
		/// Conexión a la BBDD.
		/// </summary>
		private SqliteConnection connection;

		/// <summary>
		/// Ruta de la BBDD.
		/// </summary>
		private string databasePath;

		/// <summary>
		/// ¿Está conectado?
		/// </summary>
		private bool connected;

		/// <summary>
		/// Indica si la BBDD está cifrada o no. Más lenta pero más segura.
		/// </summary>
		private bool isEncrypted;

		private IUpdater updater;

		/// <summary>
		/// Constructor del manager de la base de datos.
		/// </summary>
		/// <param name="pathToDB">Ruta de la base de datos.</param>
		public DBManager(string pathToDB, bool isEncrypted = false) : this(pathToDB, isEncrypted, null) {}

		/// <summary>
		/// Constructor del manager de la base de datos.
		/// Esta opción carga el gestor sin ruta de la BBDD.
		/// </summary>
		/// <param name="updater">Manejador de secuencias de actualizaciones</param>
		public DBManager(IUpdater updater, bool isEncrypted = false) : this(null, isEncrypted, updater) {}

		/// <summary>
		/// A null or empty path leaves the manager disconnected until Connect or LoadDatabase
		/// supplies one. A non-empty path is opened at once.
		/// </summary>
		public DBManager(string pathToDB, bool isEncrypted = false, IUpdater updater = null) {
			this.isEncrypted = isEncrypted;
			this.updater = updater;
			this.metadata = new Dictionary<Type,DBTableMetadata>();
			this.connected = false;
			this.SetDatabasePath(pathToDB);
			if (!string.IsNullOrEmpty(pathToDB)) {
				this.Connect ();
			}
		}

		public static bool EnqueChecksumVerification
		{
			get;
			set;
		}

		static DBManager() {
			EnqueChecksumVerification = false;
		}

		private static Queue<Work>
		ChecksumVerifications
		{
			get;
			set;
		}

		/// <summary>
		/// ¿Está la base de datos cargada y conectada?
		/// </summary>
		/// <value><c>true</c> Si está conectado; en caso contrario, <c>false</c>.</value>
		public bool IsConnected {
			get {
				return this.connected;
			}
		}

		/// <summary>
		/// Carga nueva BBDD.
		/// </summary>
		/// <param name="newPath">Nueva ruta para la base de datos.</param>
		public void LoadDatabase(string newPath) {
			// Disconnect resets isEncrypted, so a database loaded this way is read and written as
			// unencrypted.
			this.Disconnect ();
			this.SetDatabasePath (newPath);
			this.Connect ();
		}

		/// <summary>
		/// Establece la ruta de la BBDD.
		/// </summary>
		/// <param name="newPath">Nueva ruta.</param>
		private void SetDatabasePath(string newPath) {
			this.databasePath = newPath;
		}

		/// <summary>
		/// Retorna la ruta de la BBDD.
		/// </summary>
		/// <returns>Ruta de la BBDD.</returns>
		private string GetDatabasePath() {    
			return this.databasePath;
		}

		/// <summary>
		/// Establece la ruta de la BBDD y conecta con ella.
		/// </summary>
		/// <param name="newPath">Nueva ruta</param>
		public void Connect(string newPath) {
			// Connect disconnects first. If a connection was open, this clears isEncrypted and the
			// cached table metadata.
			this.SetDatabasePath (newPath);
			this.Connect ();
		}

		/// <summary>
		/// Establece la ruta de la BBDD y conecta con ella.
		/// </summary>
		/// <param name="newPath">Nueva ruta</param>
		/// <param name="isEncrypted">Establece si la BBDD está cifrada o no.</param>
		public void Connect(string newPath, bool isEncrypted) {
			this.SetDatabasePath (newPath);
			this.Disconnect ();
			// Must follow Disconnect, which would otherwise reset it to false.
			this.isEncrypted = isEncrypted;
			this.Connect ();
		}

		/// <summary>
		/// Conecta con la BBDD.
		/// </summary>
		public void Connect() {
			this.Disconnect ();
			// new=True is passed only when the file does not exist yet, so an existing file is
			// opened as it is.
			this.connection = new SqliteConnection("URI=" + this.GetDatabasePath() + ", new=" + !File.Exists(GetDatabasePath()));
			this.connection.Open ();
			this.connected = true;
		}

		/// <summary>
		/// Desconecta de la BBDD.
		/// </summary>
		public void Disconnect() {
			if (this.connected) {
				// The metadata is dropped so that each type is inspected again on the next
				// connection, which creates and synchronizes its table there.
				this.metadata = new Dictionary<Type, DBTableMetadata> ();
				this.connection.Close ();
				this.connection = null;
				this.connected = false;
				this.isEncrypted = false;
			}
		}

		/// <summary>
		/// Sincroniza la tabla, comprobando si hay nuevos campos en la definición de datos y añadiéndolos adecuadamente a la tabla.
		/// </summary>
		/// <param name="type">Tabla a sincronizar.</param>
		public void Synchronize(Type type) {
			List<string> fields = new List<string> ();
			// The type must already be inspected; otherwise the dictionary lookup throws
			// KeyNotFoundException.
			SqliteCommand sqlCommand = new SqliteCommand ("PRAGMA table_info(" + this.metadata[type].TableName + ");", this.connection);
			try {
				SqliteDataReader reader = sqlCommand.ExecuteReader ();
				try {
					while (reader.Read()) {
						fields.Add (reader ["name"] + "");
					}

					// Columns are only ever added, never removed or altered. Renaming a field
					// leaves the old column in place and adds a new one.
					foreach (DBFieldMetadata fieldMetadata in this.metadata[type].Fields) {
						if (!fields.Contains(fieldMetadata.Name)) {
							string sql = "ALTER TABLE " + this.metadata[type].TableName + " ADD COLUMN " + fieldMetadata.Name + " " + fieldMetadata.DBType + ";";

							if (fieldMetadata.DefaultValue == null) {
								sql = "ALTER TABLE " + this.metadata[type].TableName + " ADD COLUMN " + fieldMetadata.Name + " " + fieldMetadata.DBType + ";";
							}

							SqliteCommand sqlCommandAlterTable = new SqliteCommand (sql, this.connection);
							try {
								sqlCommandAlterTable.ExecuteNonQuery ();
							} finally {
								sqlCommandAlterTable.Dispose ();
							}
						}
					}
				} finally {
					reader.Close ();
				}
			} finally {
				sqlCommand.Dispose ();
			}
		}

		/// <summary>
		/// Retorna el valor por defecto de un tipo determinado.
		/// </summary>
		/// <param name="t">Tipo.</param>
		/// <returns>Objeto con el valor por defecto.</returns>
		public object GetDefault (Type t) { return this.GetType().GetMethod("GetDefaultGeneric").MakeGenericMethod(t).Invoke(this, null); }
		
		/// <summary>
		/// Retorna el valor por defecto de un tipo determinado.
		/// </summary>
		/// <typeparam name="T">Tipo.</typeparam>
		/// <returns>Objeto con el valor por defecto.</returns>
		public T GetDefaultGeneric<T>() {return default(T);}

		/// <summary>
		/// Inserta un objeto en la tabla que corresponda. Si no exite la tabla, se crea.
		/// </summary>
		/// <param name="o">Objeto que contiene los datos.</param>
		public void Insert(object o) {
			if (o == null) {
				throw new ArgumentNullException ();
			}

			// The first write of a type inspects it, which creates and synchronizes its table.
			if (!this.metadata.ContainsKey(o.GetType()) && !this.Inspect(o.GetType())) {
				throw new ArgumentException("The type " + o.GetType() + " must be annotated with DBTable attribute in order to be persisted");
			}

			DBTableMetadata dbTableMetadata = this.metadata [o.GetType()];
			// The table metadata is cached across calls, so the current encryption flag is copied
			// onto it before each statement is built.
			dbTableMetadata.isEncrypted = isEncrypted;
			string insertStatement = dbTableMetadata.GetInsertStatement (o);

			SqliteCommand sqlCommand = new SqliteCommand (insertStatement, this.connection);
			try {
				sqlCommand.ExecuteNonQuery ();

				// Read on the same connection right after the insert. The id goes into the first
				// autoincrement field only.
				SqliteCommand sqlCommandId = new SqliteCommand ("select last_insert_rowid() as id", this.connection);
				SqliteDataReader reader = sqlCommandId.ExecuteReader ();
				try {
					if (reader.FieldCount > 0) {
						foreach (DBFieldMetadata fieldMetadata in dbTableMetadata.Fields) {
							if (fieldMetadata.Autoincremental) {
								// Row ids are 64-bit, so an id above int.MaxValue makes this
								// conversion throw OverflowException.
								fieldMetadata.Field.SetValue (o, Convert.ChangeType (reader ["id"], typeof(int)));
								break;
							}
						}
					}
				} finally {
					sqlCommandId.Dispose ();
					reader.Close ();
				}
			} finally {
				sqlCommand.Dispose ();
			}
		}

		/// <summary>
		/// Intenta insertar el objeto pasado. Si falla (la clave ya existe), inteta actualizarlo.
		/// </summary>
		/// <param name="o">Objeto a insertar o actualizar.</param>
		public void InsertOrUpdate(object o) {
			// Any exception from Insert leads to Update, not only a key conflict. A null or
			// unannotated object therefore ends with the same exception thrown from Update.
			try {
				this.Insert(o);
			} catch (Exception) {
				this.Update(o);
			}
		}

		/// <summary>
		/// Actualiza un objeto de la tabla que corresponda. Si no existe la tabla, se crea.
		/// </summary>
		/// <param name="o">Objeto que contiene los datos.</param>
		public void Update(object o) {
			if (o == null) {
				throw new ArgumentNullException ();
			}

			if (!this.metadata.ContainsKey (o.GetType ()) && !this.Inspect (o.GetType ())) {
				throw new ArgumentException("The type " + o.GetType() + " must be annotated with DBTable attribute in order to be persisted");
			}

			DBTableMetadata dbTableMetadata = this.metadata [o.GetType()];
			dbTableMetadata.isEncrypted = isEncrypted;
			string updateStatement = dbTableMetadata.GetUpdateStatement (o);

			SqliteCommand sqlCommand = new SqliteCommand (updateStatement, this.connection);
			try {
				// After the argument checks, SQL errors are logged and not rethrown, so callers
				// get no failure signal.
				sqlCommand.ExecuteNonQuery ();
			} catch (Exception e) {
				Debug.LogError(e.Message);
				Debug.LogError(e.StackTrace);
			} finally {
				sqlCommand.Dispose ();
			}
		}

		/// <summary>
		/// Borra el objeto que se pasa como parámetro en la tabla que corresponda.
		/// </summary>
		/// <param name="o">Objeto del que se quieren borrar los datos.</param>
		public void Delete(object o) {
			// o must not be null, because o.GetType() is called before any other check.
			if (!this.metadata.ContainsKey (o.GetType ()) && !this.Inspect (o.GetType ())) {
				throw new ArgumentException("The type " + o.GetType() + " must be annotated with DBTable attribute in order to be persisted");
			}

			DBTableMetadata dbTableMetadata = this.metadata [o.GetType()];
			dbTableMetadata.isEncrypted = isEncrypted;
			string deleteStatement = dbTableMetadata.GetDeleteStatement (o);

			SqliteCommand sqlCommand = new SqliteCommand (deleteStatement, this.connection);
			try {
				sqlCommand.ExecuteNonQuery ();
			} catch (Exception e) {
                Debug.Log("No se ha podido borrar: " + e.Message);
                Debug.Log("DELETE: " + dbTableMetadata.GetDeleteStatement(o));
			} finally {
				sqlCommand.Dispose ();
			}
		}

		/// <summary>
		/// Borra los datos coincidentes con los parámetros en la tabla indicada.
		/// </summary>
		/// <param name="query">Parámetros para ejecutar el borrado de los datos.</param>
		/// <typeparam name="T">Clase de la tabla.</typeparam>
		public void Delete<T>(string query) {
			Type type = typeof(T);
			if (!this.metadata.ContainsKey (type) && !this.Inspect (type)) {
				throw new ArgumentException ("The type " + type + " must be annotated with DBTable attribute in order to be persisted");
			}

			// query is appended as written as the WHERE condition, for example "level > 3". A null
			// or empty query deletes every row.
			string deleteStatement = "DELETE FROM " + this.metadata [type].TableName + (string.IsNullOrEmpty (query) ? string.Empty : " WHERE " + query);

			SqliteCommand sqlCommand = new SqliteCommand (deleteStatement, this.connection);
			try {
				sqlCommand.ExecuteNonQuery ();
			} catch (Exception e) {
				Debug.LogError (e.StackTrace);
			} finally {
				sqlCommand.Dispose ();
			}
		}

		/// <summary>
		/// Borra todos los datos de la tabla indicada.
		/// </summary>
		/// <typeparam name="T">Tipo de la tabla de la que se quieren borrar los datos.</typeparam>
		public void DeleteAll<T>() {
			this.Delete<T>(null);
		}

		/// <summary>
		/// Elimina la tabla indicada, si existe.
		/// </summary>
		/// <typeparam name="T">Clase de la tabla a borrar.</typeparam>
		public void DropTable<T>() {
			Type type = typeof(T);
			// Only a type already inspected on this connection is dropped; for any other type
			// nothing happens. Its metadata is removed first, so the next use recreates the table.
			if (this.metadata.ContainsKey(type)) {
				string dropStatement = "DROP TABLE " + this.metadata [type].TableName;
				this.metadata.Remove (type);
				
				SqliteCommand sqlCommand = new SqliteCommand (dropStatement, this.connection);
				try {
					sqlCommand.ExecuteNonQuery ();
				} catch (Exception) {
					Debug.LogWarning("No se ha podido dropear la tabla.");
				} finally {
					sqlCommand.Dispose ();
				}
			}
		}

		/// <summary>
		/// Buscar todos los registros de la tabla indicada.
		/// </summary>
		/// <typeparam name="T">Tipo de la tabla de la que se quieren leer los datos.</typeparam>
		/// <returns>Vector con los datos.</returns>
		public List<T> FindAll<T>() {
			return this.Find<T> (null);
		}

		/// <summary>
		/// Busca los registros de la tabla indicada que coincidan con la query parámetro.
		/// </summary>
		/// <param name="query">Parámetros de la búsqueda.</param>
		/// <typeparam name="T">Tipo de la tabla de la que se quieren leer los datos.</typeparam>
		/// <returns>Vector con los datos.</returns>
		public List<T> FindAll<T>(string query) {
			return this.Find<T>(query);
		}

		/// <summary>
		/// Retorna un dato de la tabla indicada.
		/// </summary>
		/// <typeparam name="T">Tipo de la tabla de la que se quieren leer los datos.</typeparam>
		/// <returns>Dato leído.</returns>
		public T FindOne<T>() {
			return this.FindOne<T>(null);
		}

		/// <summary>
		/// Busca un registro de la tabla indicada que coincida con la query parámetro.
		/// </summary>
		/// <param name="query">Parámetros de la búsqueda.</param>
		/// <typeparam name="T">Tipo de la tabla de la que se quieren leer los datos.</typeparam>
		/// <returns>Dato leído.</returns>
		public T FindOne<T>(string query) {
			List<T> aux = this.Find<T> (query);

			// Returns default(T), which is null for classes, when nothing matches. Any extra
			// matching rows are read and then discarded.
			if (aux.Count > 0) {
				return aux [0];
			}
			return default(T);
		}

		/// <summary>
		/// Busca los registros de la tabla indicada que coincidan con la query parámetro.
		/// </summary>
		/// <param name="query">Parámetros de la búsqueda.</param>
		/// <typeparam name="T">Tipo de la tabla de la que se quieren leer los datos.</typeparam>
		/// <returns>Vector con los datos.</returns>
		public List<T> Find<T>(string query) {
			Type type = typeof(T);
			// Unlike Insert, a type without DBTable gives an empty list instead of an exception.
			if (!this.metadata.ContainsKey (type)) {
				this.Inspect (type);
			}
			
			List<T> result = new List<T> ();
			if (!this.metadata.ContainsKey (type)) {
				return result;
			}
	        
	        DBTableMetadata dbTableMetadata = this.metadata [type];
	        
	        // Keywords are matched as whole words, in any case, anywhere in query. For example,
	        // null gives "SELECT *  FROM T", and "level > 3" gives "SELECT *  FROM T WHERE level >
	        // 3". A query containing both SELECT and FROM runs as written.
	        string selectStatement = HasKeyword (query, "SELECT") ? string.Empty : "SELECT * ";
	        string fromStatement = HasKeyword (query, "FROM") ? string.Empty : " FROM " + dbTableMetadata.TableName;
	        string whereStatement = (!string.IsNullOrEmpty (query) && !HasKeyword (query, "SELECT") && !HasKeyword (query, "FROM") && !HasKeyword (query, "WHERE")) ? " WHERE " : string.Empty;
	        
	        string selectQuerySql = selectStatement + fromStatement + whereStatement + query;
	        SqliteCommand sqlCommand = new SqliteCommand (selectQuerySql, this.connection);
	        
	        SqliteDataReader reader = sqlCommand.ExecuteReader ();
	        try {
	            while(reader.Read()) {
	                object o = Activator.CreateInstance (type);
	                // Every mapped field is read by its column name, so a custom SELECT must
	                // return all mapped columns or the read throws.
	                foreach (DBFieldMetadata fieldMetadata in dbTableMetadata.Fields) {
                        // On an encrypted database, the id column and NonEncryptable fields take
                        // the plain path below.
                        if (isEncrypted && !fieldMetadata.Name.Equals("id") && !fieldMetadata.NonEncrypted) {
                            int ordinal = reader.GetOrdinal(fieldMetadata.Name);
                            string valor = (reader.IsDBNull(ordinal)) ? null : reader[fieldMetadata.Name] + "";
                            if (fieldMetadata.Field.FieldType.Equals(typeof(bool))) {
                                // A bool column read as text becomes "True" for "1", "False" for
                                // anything else, and "false" for NULL.
                                valor = (string.IsNullOrEmpty(valor)) ? "false" : ("1".Equals(valor) + "");
                            }
                            fieldMetadata.Field.SetValue(o, DBTypes.ConvertFromDB((string.IsNullOrEmpty(valor))? string.Empty : valor, fieldMetadata.Field.FieldType));
		                } else {
		                    // A NULL column is passed to ConvertFromDB as -1.
		                    fieldMetadata.Field.SetValue (o, DBTypes.ConvertFromDB (reader [fieldMetadata.Name] != System.DBNull.Value ? reader [fieldMetadata.Name] : -1, fieldMetadata.Field.FieldType));
		                }
	                }
	                result.Add ((T) o);
	            }
	        } finally {
				reader.Close ();
				sqlCommand.Dispose ();
			}

			// Verification finishes after the list is returned, so callers can use rows before a
			// failure is detected. An empty result is never verified.
			if (dbTableMetadata.HasSecurity) {
				UnityThreading.Schedule (new ChecksumTask<T>(result, this.OnChecksumChecked));
			}

			return result;
		}

		private static bool HasKeyword(string query, string keyword) {
			return !string.IsNullOrEmpty (query) && Regex.IsMatch (query, "\\b" + keyword + "\\b", RegexOptions.IgnoreCase);
		}

		public void ExecuteDDL(string ddl) {
			// null or empty input is ignored. SQL errors propagate to the caller, unlike
			// CreateTable, which only logs them.
			if (string.IsNullOrEmpty (ddl)) {
				return;
			}

			SqliteCommand sqlCommand = new SqliteCommand (ddl, this.connection);
			try {
				sqlCommand.ExecuteNonQuery ();
			} finally {
				sqlCommand.Dispose();
			}
		}

		/// <summary>
		/// Runs on the checksum worker and moves its work to the main thread, where Unity's API,
		/// including Application.Quit, has to be called. On success nothing happens.
		/// </summary>
		private void OnChecksumChecked(bool success) {
			UnityThreading.RunInMainThread (new Action(delegate {
				if (!success) { // El ckecksum no es correcto, se borra la BBDD y se cierra la aplicación.
					this.Disconnect();
					// Deletes the path that is current when the callback runs. If the database was
					// reloaded meanwhile, that may not be the file Find read.
					if (File.Exists(databasePath)) {
						File.Delete(databasePath);
					}

					Application.Quit();
				}
			}));
		}

		/// <summary>
		/// Crea una tabla en la que los datos se guardarán y obtendrán de un tipo determinado.
		/// </summary>
		/// <param name="type">Tipo de la clase.</param>
		private void CreateTable(Type type) {
			// Works only for inspected types, because the statement is built from their cached
			// metadata.
			if (type == null || !this.metadata.ContainsKey (type)) {
				return;
			}

			DBTableMetadata dbTableMetadata = this.metadata [type];
			dbTableMetadata.isEncrypted = isEncrypted;
			string createTableSql = dbTableMetadata.GetCreateTableStatement ();

			SqliteCommand sqlCommand = new SqliteCommand (createTableSql, this.connection);
			try {
				sqlCommand.ExecuteNonQuery ();
			} catch (Exception e) {
				Debug.LogError (e.StackTrace);
			} finally {
				sqlCommand.Dispose ();
			}
		}

		/// <summary>
		/// Returns false for a type without DBTable. Otherwise the type is registered and its table
		/// created and synchronized.
		/// </summary>
		public bool AddTable(Type type) {
			return this.Inspect (type);
		}

		/// <summary>
		/// Inspecciona un tipo de datos y añade la información al esquema global.
		/// </summary>
		/// <param name="type">Clase respecto a la que se quiere realizar la inspección.</param>
		/// <returns>True si se ha inspeccionado correctamente false en caso contrario.</returns>
		private bool Inspect(Type type) {
			if (this.metadata.ContainsKey (type)) {
				return true;
			}
			
			DBTableMetadata dbTableMetadata  = null;
			// DBTable allows only one instance per class, so this loop sets the metadata at most
			// once.
			foreach (Attribute attr in type.GetCustomAttributes(typeof(DBTable), false)) {
				DBTable dbTable = (DBTable) attr;
				dbTableMetadata = new DBTableMetadata (string.IsNullOrEmpty (dbTable.TableName) ? type.Name : dbTable.TableName, dbTable.HasSecurity);
	        }
	        
	        if (dbTableMetadata == null) {
	            return false;
			}

			dbTableMetadata.isEncrypted = isEncrypted;
	        // Only non-public instance fields carrying DBField are mapped. Fields whose type
	        // DBTypes cannot convert are skipped without notice.
	        foreach (FieldInfo field in type.GetFields(BindingFlags.NonPublic | BindingFlags.Instance)) {
				object[] attributesArray = field.GetCustomAttributes(typeof(DBField), false);
				if (attributesArray.Length == 0) { // Si no tiene el atributo DBField, continuamos el bucle.
   	            	continue;
				}

				DBField dbField = (DBField) attributesArray[0];
				if (!DBTypes.IsConvertible (field.FieldType)) {
					continue;
				}

				DBFieldMetadata dbFieldMetadata = new DBFieldMetadata (field, string.IsNullOrEmpty(dbField.FieldName) ? field.Name : dbField.FieldName, DBTypes.ConvertType(field.FieldType), dbField.Nullable, dbField.DefaultValue, dbField.Primary, dbField.Autoincremental, dbField.Indexed, dbField.Unique);
				dbTableMetadata.AddField (dbFieldMetadata);
			}

			// The type must be registered before CreateTable and Synchronize, since both look it
			// up here. Both also need an open connection.
			this.metadata.Add (type, dbTableMetadata);
			this.CreateTable (type);
	        this.Synchronize (type);

			return true;
		}
	}
}
