// A consumer of touches: CInput hands a touch to it when Usable accepts it.
public interface IInput
{
    bool Usable(CTouch touch);
    int GetInstanceID();
}
