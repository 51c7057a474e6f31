using System.Windows;

namespace Robosync
{
    public partial class App : Application
    {
    }
}
