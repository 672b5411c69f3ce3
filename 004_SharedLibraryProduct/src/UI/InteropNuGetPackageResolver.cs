/*
 * Holds a Type from the Expression interactivity assembly so this library keeps a compile-time
 * reference to it, which its XAML needs.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Interactivity;
using Microsoft.Expression.Interactivity.Core;
using System.Windows;

namespace SharedLibrary.Product.UI
{
    public class InteropNuGetPackageResolver
    {
        public Type Reference { get; set; }

        public InteropNuGetPackageResolver()
        {
            Reference = typeof(ActionCommand); // this lets SLP.UI enforce Microsoft.Expression.Interactions requirement for XAML
        }
    }
}
