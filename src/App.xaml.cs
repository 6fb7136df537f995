using System.Windows;

namespace ObneRel
{
    public partial class App : Application
    {
    }
}
