/*
 * Dialog that asks for a user name and password for a PicasaDataSource set as its DataContext.
 * Each time the DataContext changes, focus moves to the password box if the source already has a
 * user ID, otherwise to the user-name box. Ok, or Enter, sets DialogResult to true. Cancel sets
 * ExplicitAnnonymous instead, and callers read the password through GetPassword.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PicasaDataSourceLib
{
  /// <summary>
  /// Interaction logic for CredentialsWnd.xaml
  /// </summary>
  public partial class CredentialsWnd : Window
  {
    /// <summary>
    /// Only Cancel sets this, so a caller can tell an explicit anonymous choice from a dialog
    /// closed by Escape or the frame, which leave it false.
    /// </summary>
    public bool ExplicitAnnonymous { get; private set; }

    public CredentialsWnd()
    {
      InitializeComponent();
      // Focus depends on the DataContext, so it is recomputed each time a new context is assigned.
      this.DataContextChanged += new DependencyPropertyChangedEventHandler(CredentialsWnd_DataContextChanged);
    }

    void CredentialsWnd_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      HandleInitialFocus(e.NewValue);
    }

    /// <summary>
    /// Give keyboard to the best edit, depending on what the control has been given as credential (if any)
    /// </summary>
    /// <param name="dataContext"></param>
    private void HandleInitialFocus(object dataContext)
    {
      PicasaDataSource picasaDataSource = dataContext as PicasaDataSource;
      if (picasaDataSource != null && !String.IsNullOrEmpty(picasaDataSource.Credential_UserID))//predefined user ID?
      {
        passwordBox.Focus();
      }
      else
      {
        txtUserName.Focus();
      }
    }

    public string GetPassword()
    {
      return passwordBox.Password;
    }

    private void Ok_Click(object sender, RoutedEventArgs e)
    {
      this.DialogResult = true;
      this.Close();
    }

    private void Cancel_Click(object sender, RoutedEventArgs e)
    {
      ExplicitAnnonymous = true;
      this.Close();
    }


    private void Window_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Return || e.Key == Key.Return)//enter
      {
        // Enter goes through Ok_Click and so sets DialogResult to true like the button. Escape
        // below closes without setting DialogResult or ExplicitAnnonymous.
        Ok_Click(null, null);
      }
      else if (e.Key == Key.Escape)
      {
        this.Close();
      }

    }


  }
}
