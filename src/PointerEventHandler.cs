/*
 * Callback type that receives one laser pointer hit.
 */
namespace telnotia
{
    public delegate void PointerEventHandler(PointerEventArgs e);
}
