// Stand-in for the studio framework's UIButton: a touchable button (a collider on its object) that reports its presses to its observers.
using UnityEngine;

public class UIButton : Subject, ITouchable
{
    // A reading of the button's ButtonComponent.ButtonState notifications: ON_TOUCH_UP is the release
    // on the button, the same number as ButtonState.ButtonFire.
    public enum eButtonEvent
    {
        ON_TOUCH_UP = (int)ButtonComponent.ButtonState.ButtonFire
    }

    public int m_UIButtonID;

    // A key for the button's users (the game reads it as a recipe or action name).
    public string m_ActionKey = string.Empty;

    // A disabled button claims no touch.
    public bool m_IsEnabled = true;

    // Read at each touch, so they may be set after the button is added.
    public bool m_SwallowsTouches = true;
    public TouchHandler.Priority m_TouchPriority = TouchHandler.Priority.High;

    protected TouchableComponent m_TouchableComponent;
    protected ButtonComponent.ButtonState m_State = ButtonComponent.ButtonState.Up;

    private bool m_ObserversFound;

    protected virtual void Awake()
    {
        m_TouchableComponent = new TouchableComponent(this, true);
        m_TouchableComponent.RegisterTouchComponent(m_TouchPriority);
        TouchHandler handler = m_TouchableComponent.getTouchHandler();
        handler.m_PrioritySource = () => m_TouchPriority;
        handler.m_SwallowsSource = () => m_SwallowsTouches;
    }

    protected override void OnDestroy()
    {
        if (m_TouchableComponent != null)
        {
            m_TouchableComponent.UnregisterTouchComponent();
            m_TouchableComponent = null;
        }
        base.OnDestroy();
    }

    public void SetEnabled(bool isEnabled)
    {
        m_IsEnabled = isEnabled;
        if (!isEnabled && m_State == ButtonComponent.ButtonState.Pressed)
        {
            Cancel();
        }
    }

    public void SetActive(bool isActive)
    {
        gameObject.SetActive(isActive);
    }

    // Called when the button fires, before its observers hear ButtonFire.
    public virtual void OnButtonFire()
    {
    }

    public bool IsDown(ISubject subject, object args)
    {
        return Is(subject, args, ButtonComponent.ButtonState.ButtonDown);
    }

    public bool IsUp(ISubject subject, object args)
    {
        return Is(subject, args, ButtonComponent.ButtonState.ButtonUp);
    }

    public bool IsFired(ISubject subject, object args)
    {
        return Is(subject, args, ButtonComponent.ButtonState.ButtonFire);
    }

    public bool IsCanceled(ISubject subject, object args)
    {
        return Is(subject, args, ButtonComponent.ButtonState.ButtonCancel);
    }

    private bool Is(ISubject subject, object args, ButtonComponent.ButtonState state)
    {
        return ReferenceEquals(subject, this) && args is ButtonComponent.ButtonState && (ButtonComponent.ButtonState)args == state;
    }

    public virtual bool OnTouchBegan(TouchEvent evt)
    {
        if (!m_IsEnabled)
        {
            return false;
        }
        m_State = ButtonComponent.ButtonState.Pressed;
        Notify(ButtonComponent.ButtonState.Pressed);
        Notify(ButtonComponent.ButtonState.ButtonDown);
        return true;
    }

    public virtual void OnTouchMoved(TouchEvent evt)
    {
        if (m_State == ButtonComponent.ButtonState.Pressed && !m_TouchableComponent.HitTestScreen(evt.position))
        {
            Cancel();
        }
    }

    public virtual void OnTouchEnded(TouchEvent evt)
    {
        if (m_State != ButtonComponent.ButtonState.Pressed)
        {
            return;
        }
        if (evt.phase == TouchPhase.Canceled || !m_IsEnabled || !m_TouchableComponent.HitTestScreen(evt.position))
        {
            Cancel();
            return;
        }
        m_State = ButtonComponent.ButtonState.Up;
        Notify(ButtonComponent.ButtonState.Up);
        OnButtonFire();
        Notify(ButtonComponent.ButtonState.ButtonFire);
    }

    private void Cancel()
    {
        m_State = ButtonComponent.ButtonState.Up;
        Notify(ButtonComponent.ButtonState.Up);
        Notify(ButtonComponent.ButtonState.ButtonCancel);
    }

    // The observers are the scripts that registered and, found at the first notification, the
    // observer scripts on this object and its ancestors (the screens, panels and tools that hold it).
    private void Notify(ButtonComponent.ButtonState state)
    {
        if (!m_ObserversFound)
        {
            m_ObserversFound = true;
            AncestorObservers.Register(this);
        }
        NotifyObservers(state);
    }
}
