// Stands in for Xamarin.Forms.Platform.Android.Platform: makes the renderer that an assembly exports
// (ExportRenderer(element type, renderer type)) for an element's type and keeps it with the element, as the platform does when it
// shows the element. Elements whose type no assembly exports a renderer for get none here.
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Android.Content;
using AViewGroup = Android.Views.ViewGroup;

namespace Xamarin.Forms.Platform.Android
{
    public static class Platform
    {
        static readonly ConditionalWeakTable<VisualElement, AViewGroup> _renderers = new ConditionalWeakTable<VisualElement, AViewGroup>();

        public static AViewGroup GetRenderer(VisualElement element)
        {
            return element != null && _renderers.TryGetValue(element, out var renderer) ? renderer : null;
        }

        public static AViewGroup CreateRendererWithContext(VisualElement element, Context context)
        {
            var rendererType = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => a.GetCustomAttributesData())
                .Where(a => a.AttributeType == typeof(ExportRendererAttribute) && (Type)a.ConstructorArguments[0].Value == element.GetType())
                .Select(a => (Type)a.ConstructorArguments[1].Value)
                .LastOrDefault();
            if (rendererType == null)
            {
                return null;
            }

            var renderer = (AViewGroup)(rendererType.GetConstructor(new[] { typeof(Context) }) != null
                ? Activator.CreateInstance(rendererType, context)
                : Activator.CreateInstance(rendererType));
            rendererType.GetMethod("SetElement").Invoke(renderer, new object[] { element });
            _renderers.AddOrUpdate(element, renderer);
            return renderer;
        }
    }
}
