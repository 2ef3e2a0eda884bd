/// <summary>
/// Four categories: ball, ball pack, pitch and pitch pack.
/// </summary>
public enum ProductCategory
{
    Ball,
    BallPack,
    Pitch,
    PitchPack
}
