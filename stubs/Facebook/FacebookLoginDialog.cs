// Stand-in for the Facebook C# SDK's sign-in dialog (not the real one): a plain form that takes an
// access token for the stand-in server, prefilled from the environment variable
// BACKEND_STANDIN_TOKEN (default "standin-token"); the stand-in server does not check it.
using System;
using System.Windows.Forms;

namespace Facebook
{
    public class FacebookLoginDialog : Form
    {
        private readonly TextBox tokenBox = new TextBox { Dock = DockStyle.Top };

        public FacebookOAuthResult FacebookOAuthResult { get; private set; }

        public FacebookLoginDialog(string appId, string[] extendedPermissions)
            : this(appId, extendedPermissions, false)
        {
        }

        /// <summary>
        /// With logout the token box starts empty.
        /// </summary>
        public FacebookLoginDialog(string appId, string[] extendedPermissions, bool logout)
        {
            Text = "Sign in (stand-in): access token";
            Width = 420;
            Height = 120;
            if (!logout)
                tokenBox.Text = Environment.GetEnvironmentVariable("BACKEND_STANDIN_TOKEN") ?? "standin-token";

            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
            Controls.Add(tokenBox);
            Controls.Add(cancel);
            Controls.Add(ok);
            AcceptButton = ok;
            CancelButton = cancel;
            FormClosed += (sender, e) => FacebookOAuthResult = DialogResult == DialogResult.OK && tokenBox.Text.Trim().Length > 0
                ? new FacebookOAuthResult { IsSuccess = true, AccessToken = tokenBox.Text.Trim() }
                : new FacebookOAuthResult { IsSuccess = false, ErrorDescription = "Sign-in cancelled" };
        }
    }
}
