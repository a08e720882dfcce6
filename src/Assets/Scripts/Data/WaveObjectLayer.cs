/*
 * A concrete Layer of wave objects, the entries whose UnitId values Level counts and collects.
 */
namespace Data
{
    [System.Serializable]
    public class WaveObjectLayer : Layer<WaveObject>
    {

    }
}
