using Parse;

/// <summary>
/// The Parse class fishtank.
/// Registered with the others; no field of it is read.
/// </summary>
[ParseClassName("fishtank")]
public class fishtank : ParseObject
{
}
