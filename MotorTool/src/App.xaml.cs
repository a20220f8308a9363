using System.Windows;

namespace MotorTool
{
    public partial class App : Application
    {
    }
}
