// Stand-in for the studio framework's DraggableScrollDataItem: a ScrollDataItem whose container can be dragged out of the list.
public class DraggableScrollDataItem : ScrollDataItem
{
    public bool m_IsDraggable = true;
}
