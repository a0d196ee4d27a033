// Stand-in for the studio framework's TouchHandler: a touchable's registration with TouchManager (priority, swallowing, multi-touch).
public class TouchHandler
{
    // A touch priority: higher ones are offered a new touch first.
    public class Priority
    {
        public static readonly Priority Highest = new Priority(4);
        public static readonly Priority High = new Priority(3);
        public static readonly Priority Medium = new Priority(2);
        public static readonly Priority Low = new Priority(1);
        public static readonly Priority Lowest = new Priority(0);

        private readonly int m_Value;

        private Priority(int value)
        {
            m_Value = value;
        }

        public int Value
        {
            get { return m_Value; }
        }
    }

    // A claimed touch is not offered to the handlers after this one.
    public bool m_swallowsTouches = true;

    // Set by a touchable whose priority and swallowing live in its own fields, read at each touch.
    internal System.Func<Priority> m_PrioritySource;
    internal System.Func<bool> m_SwallowsSource;

    // Whether a second finger may start a touch while this handler holds one.
    public bool m_HandleMultipleTouch = true;

    private readonly TouchableComponent m_Component;
    private readonly Priority m_Priority;

    public TouchHandler(TouchableComponent component, Priority priority)
    {
        m_Component = component;
        m_Priority = priority ?? Priority.Medium;
    }

    public TouchableComponent Component
    {
        get { return m_Component; }
    }

    public Priority TouchPriority
    {
        get
        {
            Priority priority = m_PrioritySource != null ? m_PrioritySource() : null;
            return priority ?? m_Priority;
        }
    }

    internal bool SwallowsTouches
    {
        get { return m_SwallowsSource != null ? m_SwallowsSource() : m_swallowsTouches; }
    }
}
