// Stand-in for the studio framework's AnimationEndCallback: called with the caller's parameter when a wrapped animation has ended.
public delegate void AnimationEndCallback(object parameter);
