namespace VelreLor
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
        }

        // The pages push one another, so the window holds a navigation stack.
        protected override Window CreateWindow(IActivationState? activationState)
        {
            return new Window(new NavigationPage(new MainPage()));
        }
    }
}
