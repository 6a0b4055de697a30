/*
 * Provides value converters that turn bools, ints and other values into Visibility and can be used
 * straight from XAML as markup extensions. BaseMarkupExtension<T> hands out one shared converter
 * instance per converter type. BoolToVis shows an element for true, positive or non-null input,
 * and BoolToNotVis for the opposite. In both, any non-null ConverterParameter makes the hidden
 * state Hidden, which keeps layout space, instead of Collapsed.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace BatchScriptProcessor.XamlUtils;

public class BaseMarkupExtension<T> : System.Windows.Markup.MarkupExtension
    where T : new()
{
    /// <summary>
    /// Static fields are separate for each closed generic type, so BoolToVis and BoolToNotVis each
    /// keep their own instance, created on first use.
    /// </summary>
    private static T _converter;

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        if (_converter == null)
        {
            _converter = new T();
        }

        return _converter;
    }
}

public class BoolToVis : BaseMarkupExtension<BoolToVis>, IValueConverter, IMultiValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Any non-null parameter selects Hidden, whatever its value, and the parameter is not read
        // otherwise. For example, int 0 with parameter "x" gives Hidden, and without a parameter
        // gives Collapsed.
        var retVal = parameter == null ? Visibility.Collapsed : Visibility.Hidden;

        if (value is bool val)
        {
            if (val) retVal = Visibility.Visible;
        }
        else if (value is int i)
        {
            if (i > 0) retVal = Visibility.Visible;
        }
        else if (value != null)
        {
            // Any other non-null object, such as a string, counts as visible; null keeps the
            // hidden default.
            retVal = Visibility.Visible;
        }

        return retVal;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// All bool inputs are combined with AND, and null or UnsetValue from an unresolved binding
    /// forces false. Other values are ignored, so an empty array gives Visible.
    /// </summary>
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        var takeVal = true;
        foreach (var value in values)
        {
            if (value is bool val)
            {
                takeVal = takeVal && val;
            }
            else if (value == DependencyProperty.UnsetValue || value == null)
            {
                takeVal = false;
            }
        }


        if (parameter != null)
        {
            return takeVal ? Visibility.Visible : Visibility.Hidden;
        }

        return takeVal ? Visibility.Visible : Visibility.Collapsed;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}

public class BoolToNotVis : BaseMarkupExtension<BoolToNotVis>, IValueConverter, IMultiValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var retVal = parameter == null ? Visibility.Collapsed : Visibility.Hidden;


        // Mirrors BoolToVis for bools, ints and null, but any other non-null object stays hidden.
        if (value is bool val)
        {
            if (!val) retVal = Visibility.Visible;
        }
        else if (value is int i)
        {
            if (i <= 0) retVal = Visibility.Visible;
        }
        else if (value == null)
        {
            retVal = Visibility.Visible;
        }

        return retVal;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Null and UnsetValue inputs are skipped here rather than counted as false, so only the bools
    /// decide: all true hides, and any false shows. An empty array hides.
    /// </summary>
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        var takeVal = true;
        foreach (var value in values)
        {
            if (value is bool val)
            {
                takeVal = takeVal && val;
            }
        }


        if (parameter != null)
        {
            return takeVal ? Visibility.Hidden : Visibility.Visible;
        }

        return takeVal ? Visibility.Collapsed : Visibility.Visible;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
