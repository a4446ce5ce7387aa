// Stand-in for the InjectTouchInputTest touch-injection wrapper: the Windows 8+ user32 functions
// InitializeTouchInjection and InjectTouchInput, with POINTER_TOUCH_INFO laid out as in the Windows headers.
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace InjectTouchInputTest
{
    // POINTER_FLAG_* values used by peltaza.
    [Flags]
    public enum PointerFlags : uint
    {
        INRANGE = 0x00000002,
        INCONTACT = 0x00000004,
        DOWN = 0x00010000,
        UPDATE = 0x00020000,
        UP = 0x00040000
    }

    // POINTER_INPUT_TYPE (PT_TOUCH).
    public enum PointerInputType : uint
    {
        TOUCH = 2
    }

    // TOUCH_FLAGS.
    [Flags]
    public enum TouchFlags : uint
    {
        NONE = 0
    }

    // TOUCH_MASK_*: which of rcContact, orientation and pressure are valid.
    [Flags]
    public enum TouchMask : uint
    {
        CONTACTAREA = 0x1,
        ORIENTATION = 0x2,
        PRESSURE = 0x4
    }

    // TOUCH_FEEDBACK_* mode of InitializeTouchInjection.
    public enum TouchFeedback : uint
    {
        DEFAULT = 0x1
    }

    // POINT
    [StructLayout(LayoutKind.Sequential)]
    public struct TouchPoint
    {
        public int X;
        public int Y;
    }

    // RECT
    [StructLayout(LayoutKind.Sequential)]
    public struct ContactRect
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    // POINTER_INFO
    [StructLayout(LayoutKind.Sequential)]
    public struct PointerInfo
    {
        public PointerInputType pointerType;
        public uint PointerId;
        public uint FrameId;
        public PointerFlags PointerFlags;
        public IntPtr SourceDevice;
        public IntPtr hwndTarget;
        public TouchPoint PtPixelLocation;
        public TouchPoint PtHimetricLocation;
        public TouchPoint PtPixelLocationRaw;
        public TouchPoint PtHimetricLocationRaw;
        public uint Time;
        public uint HistoryCount;
        public int InputData;
        public uint KeyStates;
        public ulong PerformanceCount;
        public int ButtonChangeType;
    }

    // POINTER_TOUCH_INFO
    [StructLayout(LayoutKind.Sequential)]
    public struct PointerTouchInfo
    {
        public PointerInfo PointerInfo;
        public TouchFlags TouchFlags;
        public TouchMask TouchMasks;
        public ContactRect ContactArea;
        public ContactRect ContactAreaRaw;
        public uint Orientation;
        public uint Pressure;
    }

    public static class TouchInjector
    {
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool InitializeTouchInjection(uint maxCount, TouchFeedback feedback);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool InjectTouchInput(int count, [In] PointerTouchInfo[] contacts);
    }

    public static class IdGenerator
    {
        static int last = -1;

        // A new pointer id on each call, kept below the 256 contacts peltaza initialises injection for.
        public static uint GetUinqueUInt()
        {
            return (uint)(Interlocked.Increment(ref last) & 0xFF);
        }
    }
}
