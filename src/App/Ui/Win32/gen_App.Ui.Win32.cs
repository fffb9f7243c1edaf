/*
 * Native-style enums and structs: cursor identifiers, rectangles, points, sizes, a message record,
 * a color triple, and numeric codes for classes, hit testing, Color2 operations, show-window
 * commands, keys and results. The structs are field-only value types. Under C#'s default
 * sequential layout they keep their fields in declared order in memory, so reordering fields
 * changes that layout.
 */
namespace App.Ui.Win32
{
    /// <summary>
    /// Backed by uint, so converting to int or IntPtr needs an explicit cast.
    /// </summary>
    internal enum Cursors : uint
    {
        Arrow = 32512U,
        IBeam = 32513U,
        Wait = 32514U,
        Cross = 32515U,
        UpArrow = 32516U,
        Size = 32640U,
        Icon = 32641U,
        SizeNwse = 32642U,
        SizeNesw = 32643U,
        SizeWe = 32644U,
        SizeNs = 32645U,
        SizeAll = 32646U,
        No = 32648U,
        Hand = 32649U,
        AppStarting = 32650U,
        Help = 32651U,
    }

    /// <summary>
    /// Holds four edge coordinates rather than an origin and a size. A width comes from Right minus
    /// Left; for example, Left 10 and Right 110 give 100.
    /// </summary>
    internal struct NativeRect
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }

    /// <summary>
    /// Handle, WParam and LParam are IntPtr, so their size follows the process: 4 bytes in a 32-bit
    /// process and 8 in a 64-bit one. The int fields stay at 4 bytes either way.
    /// </summary>
    internal struct WinMessage
    {
        public System.IntPtr Handle;
        public int Message;
        public System.IntPtr WParam;
        public System.IntPtr LParam;
        public int Time;
        public int X;
        public int Y;
    }

    internal struct NativePoint
    {
        public int X;
        public int Y;
    }

    internal struct NativeSize
    {
        public int Width;
        public int Height;
    }

    /// <summary>
    /// Values are even but not contiguous: they step by 2 from 0 to 44, then jump to 88 and 90,
    /// then to 104 through 108.
    /// </summary>
    internal enum ClassStyle
    {
        Normal = 0,
        Border = 2,
        Caption = 4,
        SmallCaption = 6,
        Menu = 8,
        MenuBar = 10,
        ScrollBar = 12,
        Window = 14,
        Frame = 16,
        Dialog = 18,
        ToolWindow = 20,
        Button = 22,
        CheckBox = 24,
        RadioButton = 26,
        GroupBox = 28,
        Edit = 30,
        ComboBox = 32,
        ListBox = 34,
        ListView = 36,
        Header = 38,
        TreeView = 40,
        Tab = 42,
        Tooltip = 44,
        Progress = 88,
        Trackbar = 90,
        Rebar = 104,
        Toolbar = 106,
        StatusBar = 108,
    }

    /// <summary>
    /// Starts at 1, so a zero value matches no member.
    /// </summary>
    internal enum HitTest
    {
        Client = 1,
        Caption = 2,
        SystemMenu = 3,
        GrowBox = 4,
        Menu = 5,
    }

    /// <summary>
    /// Backed by uint and without a Flags attribute, so ToString prints a name only for an exact
    /// member value.
    /// </summary>
    internal enum Color2 : uint
    {
        SourceCopy = 13369376U,
        SourcePaint = 15597702U,
        SourceAnd = 8913094U,
        SourceInvert = 6684742U,
        SourceErase = 4457256U,
        NotSourceCopy = 3342344U,
        NotSourceErase = 1114278U,
        MergeCopy = 12583114U,
        MergePaint = 12255782U,
        PatternCopy = 15728673U,
        PatternPaint = 16452105U,
        PatternInvert = 5898313U,
        DestinationInvert = 5570569U,
        Blackness = 66U,
        Whiteness = 16711778U,
    }

    /// <summary>
    /// Each channel is its own uint field rather than part of one packed value.
    /// </summary>
    internal struct NativeColor
    {
        public uint Red;
        public uint Green;
        public uint Blue;
    }

    /// <summary>
    /// ShowNormal and Normal share the value 1. ToString or Enum.GetName for 1 may return either
    /// name, and a switch can use only one of them as a case label.
    /// </summary>
    internal enum ShowWindowCommand
    {
        Hide = 0,
        ShowNormal = 1,
        Normal = 1,
        ShowMinimized = 2,
        ShowMaximized = 3,
        ShowNoActivate = 4,
        Show = 5,
        Minimize = 6,
        ShowMinNoActive = 7,
        ShowNoActivateAlt = 8,
        Restore = 9,
    }

    /// <summary>
    /// Digit and letter members equal their character codes; for example, A is 65 = 'A' and D0 is
    /// 48 = '0'. Declaration order is not numeric: LeftWindows (91) through RightMenu (165) are
    /// listed after OemClear (254).
    /// </summary>
    internal enum MessageCode
    {
        LeftButton = 1,
        Cancel = 3,
        Back = 8,
        Tab = 9,
        Clear = 12,
        Return = 13,
        Shift = 16,
        Control = 17,
        Menu = 18,
        Capital = 20,
        Escape = 27,
        Space = 32,
        Prior = 33,
        Next = 34,
        End = 35,
        Home = 36,
        Left = 37,
        Up = 38,
        Right = 39,
        Down = 40,
        Select = 41,
        Execute = 43,
        Snapshot = 44,
        Help = 47,
        D0 = 48,
        D1 = 49,
        D2 = 50,
        D3 = 51,
        D4 = 52,
        D5 = 53,
        D6 = 54,
        D7 = 55,
        D8 = 56,
        D9 = 57,
        A = 65,
        B = 66,
        C = 67,
        D = 68,
        E = 69,
        F = 70,
        G = 71,
        H = 72,
        I = 73,
        J = 74,
        K = 75,
        L = 76,
        M = 77,
        N = 78,
        O = 79,
        P = 80,
        Q = 81,
        R = 82,
        S = 83,
        T = 84,
        U = 85,
        V = 86,
        W = 87,
        X = 88,
        Y = 89,
        Z = 90,
        NumPad0 = 96,
        NumPad1 = 97,
        NumPad2 = 98,
        NumPad3 = 99,
        NumPad4 = 100,
        NumPad5 = 101,
        NumPad6 = 102,
        NumPad7 = 103,
        NumPad8 = 104,
        NumPad9 = 105,
        Multiply = 106,
        Add = 107,
        Separator = 108,
        Subtract = 109,
        Decimal = 110,
        Divide = 111,
        F10 = 121,
        Attn = 246,
        CrSel = 247,
        ExSel = 248,
        EraseEof = 249,
        Play = 250,
        Zoom = 251,
        NoName = 252,
        Pa1 = 253,
        OemClear = 254,
        LeftWindows = 91,
        RightWindows = 92,
        Apps = 93,
        LeftShift = 160,
        RightShift = 161,
        LeftControl = 162,
        RightControl = 163,
        LeftMenu = 164,
        RightMenu = 165,
    }

    /// <summary>
    /// Actual shares the value 1 with NoChange, so a Result of 1 equals both and ToString may print
    /// either name.
    /// </summary>
    internal enum Result
    {
        Ok = 0,
        NoChange = 1,
        Failed = 2,
        /// <summary>The true size of a theme part (GetThemePartSize).</summary>
        Actual = 1,
    }
}
