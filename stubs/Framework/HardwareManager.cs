// Stand-in for the studio framework's HardwareManager: device class; this build treats the machine as a full (not low-end) device.
public class HardwareManager : ManagerSingleton<HardwareManager>
{
    public bool IsLowEndDevice()
    {
        return false;
    }
}
