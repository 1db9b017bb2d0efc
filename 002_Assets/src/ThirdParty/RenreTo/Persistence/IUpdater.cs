namespace RenreTo.Persistence {
	/// <summary>
	/// Actualizador de la base de datos de una version a la siguiente.
	/// </summary>
	public interface IUpdater {
		bool UpdateNeeded { get; }
		string CurrentVersion { get; }
		bool IsUpdating { get; }
		void ExecuteUpdates();
		void ShowNotifications();
	}
}
