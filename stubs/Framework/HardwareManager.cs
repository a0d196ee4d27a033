// Stand-in for the studio framework's HardwareManager: device class; this build treats the machine as a full (not low-end) device, unless a test says otherwise (SetLowEndDeviceForTest).
public class HardwareManager : ManagerSingleton<HardwareManager>
{
    private bool m_IsLowEndDevice;

    public bool IsLowEndDevice()
    {
        return m_IsLowEndDevice;
    }

    public void SetLowEndDeviceForTest(bool isLowEndDevice)
    {
        m_IsLowEndDevice = isLowEndDevice;
    }
}
