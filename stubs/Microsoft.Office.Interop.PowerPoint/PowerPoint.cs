// Stand-in for the Microsoft PowerPoint automation assembly (Microsoft.Office.Interop.PowerPoint), with only
// the members Window1 calls. PowerPoint itself is not here: Window1 gets its Application from
// Marshal.GetActiveObject("PowerPoint.Application"), which throws when no PowerPoint runs, and a running one
// does not cast to these plain interfaces; PlayPpt's catch takes either.
namespace Microsoft.Office.Interop.PowerPoint
{
    public interface Application
    {
        Presentation ActivePresentation { get; }
    }

    public interface Presentation
    {
        SlideShowWindow SlideShowWindow { get; }
    }

    public interface SlideShowWindow
    {
        SlideShowView View { get; }
    }

    public interface SlideShowView
    {
        Slide Slide { get; }
        void Next();
        void Previous();
    }

    public interface Slide
    {
        int SlideIndex { get; }
    }
}
