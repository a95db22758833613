using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PicasaDataSourceLib
{
  /// <summary>
  /// Interaction logic for SimpleMessageBox.xaml
  /// </summary>
  public partial class SimpleMessageBox : Window
  {
    public SimpleMessageBox()
    {
      InitializeComponent();
      this.KeyDown += new KeyEventHandler(SimpleMessageBox_KeyDown);
    }

    /// <summary>
    /// Owner has to be set before the window is shown, or CenterOwner cannot place it over the main
    /// window.
    /// </summary>
    protected override void OnInitialized(EventArgs e)
    {
      base.OnInitialized(e);

      Owner = Application.Current.MainWindow; //this is a trick - to make the parent wnd that otherwise won't work eb fault of multithreading
    }

    /// <summary>
    /// Enter and Escape both just close the box, and it returns no result.
    /// </summary>
    void SimpleMessageBox_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Return || e.Key == Key.Return)//enter
      {
        Close();
      }
      else if (e.Key == Key.Escape)
      {
        Close();
      }
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
      Close();
    }
  }
}
