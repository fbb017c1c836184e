// Stands in for Xamarin.Forms.ExportRendererAttribute (Xamarin.Forms.Platform.Android): names the
// renderer that shows a type of element.
using System;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}
