// Stand-in for Prism (not served): maps the XAML namespace "http://prismlibrary.com/" to the stand-in's types.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Regions")]
[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.DryIoc")]
