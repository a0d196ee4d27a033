// Stand-in for the studio framework's AnimationEventCallback: called with the caller's parameter when a wrapped animation fires an event.
public delegate void AnimationEventCallback(object parameter);
