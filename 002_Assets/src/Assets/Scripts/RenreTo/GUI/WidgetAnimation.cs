namespace RenreTo.GUI
{
	/// <summary>
	/// Animacion de un widget. Widget.Draw llama a Execute cada frame hasta que HasFinished, y entonces a Terminate.
	/// </summary>
	public interface WidgetAnimation
	{
		void Execute(Widget target);
		void Terminate(Widget target);
		bool HasFinished();
	}
}
