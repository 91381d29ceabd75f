/// <summary>
/// The character icon of the editor test's party row (left/right slots); it shows what the test
/// party holds, not the player's units.
/// </summary>
public class CharacterFrameLR : CharacterFrame
{
}
