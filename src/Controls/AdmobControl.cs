/*
 * A Xamarin.Forms view with no content of its own, carrying only a bindable ad unit id string for
 * whatever renders it.
 */
using Xamarin.Forms;

namespace CobranzaApp.Controls
{
    public class AdmobControl : View
    {
        /// <summary>
        /// Empty by default, one-way, with no change callback, so an update runs no code in this
        /// class.
        /// </summary>
        public static readonly BindableProperty AdUnitIdProperty = BindableProperty.Create(
            propertyName: "AdUnitId",
            returnType: typeof(string),
            declaringType: typeof(AdmobControl),
            defaultValue: string.Empty,
            defaultBindingMode: BindingMode.OneWay,  
            propertyChanged: null
        );

        public string AdUnitId
        {
            get { return (string)base.GetValue(AdUnitIdProperty); }
            set { base.SetValue(AdUnitIdProperty, value); }
        }
    }
}
