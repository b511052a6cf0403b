using System.Windows;

/// <summary>
/// Логика взаимодействия для resources.xaml
/// </summary>
public partial class UIKernelResourceDictionaryClass : ResourceDictionary
{
}
