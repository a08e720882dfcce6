// Children of an ObjectLoader that follow its play state and time scale.
public interface IPausable
{
    void SetPlayState(EPlayState state, ELocked locked);
    void SetTimeScale(float value);
}
