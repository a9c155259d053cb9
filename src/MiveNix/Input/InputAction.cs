namespace MiveNix.Input
{
	/// <summary>
	/// A named button pattern; LastTime and HasRepeated hold state for the mapper between frames.
	/// </summary>
	public class InputAction {
		/// <summary>
		/// Initializes a new instance of the <see cref="InputAction"/> class.
		/// </summary>
		/// <param name="name">The name of the action.</param>
		/// <param name="buttons">The button pattern for which the action should be called.</param>
		public InputAction(string name, Microsoft.Xna.Framework.Input.Buttons buttons) {
			Name = name;
			Buttons = buttons;
		}

		/// <summary>
		/// Gets the name of the action.
		/// </summary>
		public string Name { get; private set; }
		/// <summary>
		/// Gets the button pattern for which the action should be called.
		/// </summary>
		public Microsoft.Xna.Framework.Input.Buttons Buttons { get; private set; }

		internal double LastTime { get; set; }
		internal bool HasRepeated { get; set; }
	}
}
