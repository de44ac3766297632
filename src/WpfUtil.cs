using System;
using System.ComponentModel;
using System.Net.Mail;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

public static class WpfUtil
{
    // *
    // * Enums
    // *

    public enum ValueState
    {
        Normal,
        Incorrect,
        Corrected,
        Erased
    }

    // *
    // * Static functions
    // *

    // Return Tag of object, optionally set Tag of object (assuming it is child of FrameworkContentElement or
    // FrameworkElement), otherwise return null
    public static object ObjTag(object obj, bool doSet = false, object setVal = null, bool checkEmty = true)
    {
        if (obj != null)
        {
            if (obj is FrameworkContentElement)
            {
                FrameworkContentElement frameworkContentElement = obj as FrameworkContentElement;
                if (doSet)
                {
                    frameworkContentElement.Tag = setVal;
                }
                return frameworkContentElement.Tag;
            }
            if (obj is FrameworkElement)
            {
                FrameworkElement frameworkElement = obj as FrameworkElement;
                if (doSet)
                {
                    frameworkElement.Tag = setVal;
                }
                return frameworkElement.Tag;
            }
        }
        // Null and other types give null, and setVal is then not stored.
        return null;
    }

    // Find error code in exception (exceptions use it fragmented into various properties), caller can optionally try
    // also a bit older way using Marshal
    public static Int32 GetExceptionCode(Exception ex, Boolean tryMarshal)
    {
        if (ex == null)
        {
            return 0;
        }
        Int32 errCode = 0;
        Win32Exception win32Ex = ex as Win32Exception;
        if (win32Ex != null)
        {
            errCode = win32Ex.NativeErrorCode;
            if (errCode == 0)
            {
                errCode = win32Ex.ErrorCode;
            }
        }
        // Sources are tried in order and the first non-zero code wins; 0 means no code was found.
        if (errCode == 0)
        {
            COMException comEx = ex as COMException;
            if (comEx != null)
            {
                errCode = comEx.ErrorCode;
            }
        }
        if (errCode == 0)
        {
            EMSException emsEx = ex as EMSException;
            if (emsEx != null)
            {
                errCode = emsEx.ErrorCode;
            }
        }
        if (errCode == 0)
        {
            if (tryMarshal)
            {
                // These read the current thread's state, not ex itself.
                errCode = Marshal.GetExceptionCode();
                if (errCode == 0)
                {
                    errCode = Marshal.GetLastWin32Error();
                }
            }
        }
        return errCode;
    }

    // Get full description of exception (exception text, also looks for inner exception and its text, optionally add
    // text of error code) and return it, return null if exception is null
    public static String GetExceptionText(Exception ex, Boolean addCode)
    {
        if (ex == null)
        {
            return null;
        }
        try
        {
            String exText = ex.Message;
            if (String.IsNullOrEmpty(exText) && ex.InnerException != null)
            {
                Exception innerEx;
                // Walks to the innermost exception, and only when the outer message is empty; ex
                // is replaced only if that inner message is non-empty, so the code below belongs
                // to the exception whose text is shown.
                for (innerEx = ex; innerEx.InnerException != null; innerEx = innerEx.InnerException)
                    ;
                exText = innerEx.Message;
                if (!String.IsNullOrEmpty(exText))
                {
                    ex = innerEx;
                }
            }
            if (addCode)
            {
                // Marshal is not used here, so the code comes only from the exception object.
                Int32 errCode = GetExceptionCode(ex, false);
                if (errCode != 0)
                {
                    String errCodeText;
                    // Codes outside 0..0xFFFF are shown as 8-digit hex, smaller ones in decimal,
                    // e.g. 5 gives "5" and -1 gives "0xFFFFFFFF".
                    if (errCode < 0 || errCode > 0xFFFF)
                    {
                        errCodeText = "0x" + errCode.ToString("X8");
                    }
                    else
                    {
                        errCodeText = errCode.ToString();
                    }
                    if (String.IsNullOrWhiteSpace(exText))
                    {
                        exText = String.Format("Error code: {0}", errCodeText);
                    }
                    else
                    {
                        exText += String.Format(" ({0})", errCodeText);
                    }
                }
            }
            return exText;
        }
        catch (Exception)
        {
        }
        // Null input and any failure while building the text both give null.
        return null;
    }

    // Get real or compatible name of exception - if unsuccessful ("real" name is empty) then set some
    // generic, otherwise set exception's real name (if not empty)
    public static String GetExceptionNameOrAlias(Exception ex)
    {
        if (ex == null)
        {
            return "NullException";
        }
        String exAlias = null;
        Type exType = ex.GetType();
        if (exType != null)
        {
            exAlias = exType.Name;
        }
        if (String.IsNullOrWhiteSpace(exAlias))
        {
            exAlias = "UnknownException";
        }
        return exAlias;
    }

    // Asynchronous use of method UIElement.Focus, because sometimes the program needs to set focus later
    // than WPF would allow - for example during event handler OnLoaded, where WPF controls internally
    // set the focus afterwards
    // Focus is being set with priority Input
    public static void SetFocusAsync(Window wnd, UIElement element)
    {
        // Input priority is lower than Loaded, so the call runs after the Loaded work queued
        // before it.
        wnd.Dispatcher.BeginInvoke(DispatcherPriority.Input, (Action)(() => {
            element.Focus();
        }));
    }

    // Check if string is in email format by constructing a MailAddress instance and catching the exception
    public static bool IsValidEmail(String email)
    {
        try
        {
            var addr = new System.Net.Mail.MailAddress(email);
            return true;
        }
        catch(Exception)
        {
            return false;
        }
    }

    private static void OnlyNumberInput(object sender, TextCompositionEventArgs e)
    {
        if (e != null)
        {
            String text = e.Text;
            e.Handled = !StrUtil.IsAllNum(text);
        }
    }

    private static void OnlyNumberKeydown(object sender, KeyEventArgs e)
    {
        // Space does not reach PreviewTextInput in a TextBox, so it is blocked here.
        if (e != null && e.Key == Key.Space)
        {
            e.Handled = true;
        }
    }

    private static void OnlyNumberPasting(object sender, DataObjectPastingEventArgs e)
    {
        if (e != null && e.DataObject.GetDataPresent(typeof(String)))
        {
            var text = e.DataObject.GetData(typeof(String)) as String;
            if (!StrUtil.IsAllNum(text))
            {
                // Cancels the whole paste rather than filtering it, so "12a" inserts nothing.
                e.CancelCommand();
            }
        }
    }

    /// <summary>
    /// Each call attaches the handlers again, so call it once per text box.
    /// </summary>
    public static void InitNumberTextBox(TextBox textBox)
    {
        textBox.PreviewTextInput += OnlyNumberInput;
        textBox.PreviewKeyDown += OnlyNumberKeydown;
        DataObject.AddPastingHandler(textBox, OnlyNumberPasting);
    }

    public static void HighlightBorder(Control target, ValueState state)
    {
        Brush brush = null;
        switch (state)
        {
            case ValueState.Incorrect:
            case ValueState.Erased:
                brush = Brushes.OrangeRed;
                break;
            case ValueState.Corrected:
                brush = Brushes.RoyalBlue;
                break;
        }

        if (brush != null)
        {
            target.BorderBrush = brush;
        }
        else
        {
            // Normal clears the local value so the style's border returns; Incorrect and Erased
            // share one colour.
            target.ClearValue(Control.BorderBrushProperty);
        }
    }
}
