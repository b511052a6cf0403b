using System.Windows;


/// <summary>
/// Логика взаимодействия для converters.xaml
/// </summary>
public partial class ConvertersDictionaryClass : ResourceDictionary
{
}
