/*
 * Declares delegate signatures for getting and setting members, creating instances, filling
 * collections and dictionaries, boxing values and building objects from strings, all through
 * untyped object parameters.
 */
using System;
using System.Xml.Schema;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Controls.Compatibility;
using Microsoft.Maui.Controls.Platform;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Shapes;
namespace VelreLor.VelreLor_XamlTypeInfo
{
    internal delegate void Setter(object instance, object value);
    internal delegate object Getter(object instance);
    internal delegate object Activator();
    internal delegate void AddToCollection(object instance, object item);
    internal delegate void AddToDictionary(object instance, object key, object item);
    /// <summary>
    /// Its result may be null, unlike the other delegates that return a value.
    /// </summary>
    internal delegate object? BoxInstanceMethod(object instance);
    internal delegate object CreateFromStringMethod(string args);
}
