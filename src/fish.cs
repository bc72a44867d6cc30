using Parse;

/// <summary>
/// The Parse class fish.
/// Registered with the others; no field of it is read.
/// </summary>
[ParseClassName("fish")]
public class fish : ParseObject
{
}
