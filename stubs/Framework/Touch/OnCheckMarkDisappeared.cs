// Stand-in for the studio framework's OnCheckMarkDisappeared: the callback a Checkmark calls once it has faded away.
public delegate void OnCheckMarkDisappeared();
