using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Arguments handed on to the next scene; each is found by its type.
/// </summary>
public class SceneArgumentsList
{
	private readonly List<object> arguments = new List<object>();

	public void AddArgument(object argument)
	{
		arguments.Add (argument);
	}

	public T GetArgument<T>()
	{
		return arguments.OfType<T> ().FirstOrDefault ();
	}
}
