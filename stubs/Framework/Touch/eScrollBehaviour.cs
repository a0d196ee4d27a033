// Stand-in for the studio framework's eScrollBehaviour: which ScrollBehaviour a scroll list builds.
public enum eScrollBehaviour
{
    STANDARD,
    MOMENTUM,
    ONESLIDE,
    // A behaviour set on the list beforehand.
    CUSTOM
}
