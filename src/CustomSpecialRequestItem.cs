/*
 * Subclass of SpecialOrderRequestItem that adds only an empty public constructor.
 */
using System.Security;

public class CustomSpecialRequestItem : SpecialOrderRequestItem
{
    public CustomSpecialRequestItem()
    {
    }
}
