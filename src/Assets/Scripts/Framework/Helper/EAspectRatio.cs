/// <summary>
/// Byte-backed screen ratios in pairs, each ratio followed by its swapped form.
/// </summary>
public enum EAspectRatio : byte
{
    Aspect4by3,
    Aspect3by4,
    Aspect5by4,
    Aspect4by5,
    Aspect16by9,
    Aspect9by16,
    Aspect16by10,
    Aspect10by16,
    Aspect3by2,
    Aspect2by3,
    Aspect5by3,
    Aspect3by5
}
