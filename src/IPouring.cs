/// <summary>
/// Something poured by tilting the device: PouringTilt starts and pauses the pour.
/// </summary>
public interface IPouring
{
    void BeginPouring();
    void PausePouring();
}
