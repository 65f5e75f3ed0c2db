/*
 * A console-plus-form example that registers two buttons with UIPermissionController under the
 * command categories LIVE and SETUP. Once the form is shown it logs in the one user from
 * ExampleAccountDataProvider through the PermissionController singleton. It then prints button
 * visibility, command query results with error codes, and camera checks. Finally it writes one
 * operation log row, prints the newest row from the AsDB database and closes the form. The
 * provider fills an in-memory AccountDataSet, and SaveData stores nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Lorvolin.Bus.Asx.FW.Account;
using Lorvolin.Bus.Asx.FW.Commands;
using Lorvolin.Bus.Asx.Gui.GuiLib;
using Mono.Data.Sqlite;

namespace AccountExample
{
    /// <summary>
    /// 権限情報を 1 ユーザー分だけ読み込む例です (実際のアプリケーションはサーバの DB から読み込みます)。
    /// </summary>
    internal class ExampleAccountDataProvider : IAccountDataProvider
    {
        /// <summary>
        /// The data set is owned by the provider and released in Dispose.
        /// </summary>
        private readonly AccountDataSet _accountData = new AccountDataSet();

        public AccountDataSet AccountData
        {
            get { return _accountData; }
        }

        public bool LoadData()
        {
            // Both load paths fill the same hard-coded rows.
            return LoadDataRemote();
        }

        public bool LoadDataRemote()
        {
            // The test provider shows that this data gives user sequence 7. The level 2 command
            // rows grant LIVE and PLAYBACK, so SETUP is not permitted.
            _accountData.T_MUSER.Rows.Add(7, "operator", "secret");
            _accountData.T_MEQUIP_ACC_LEVEL.Rows.Add(1, "admin", "admin");
            _accountData.T_MOPERATE_LEVEL.Rows.Add(2);
            _accountData.T_MENABLE_COMMAND_INFO.Rows.Add(2, "LIVE");
            _accountData.T_MENABLE_COMMAND_INFO.Rows.Add(2, "PLAYBACK");
            // With the all-cameras column false, only the hardware row below (equipment 0, camera
            // 101) counts as an enabled camera.
            _accountData.T_MCAMERA_PART.Rows.Add(1, "Entrance", false, false);
            _accountData.T_MENABLE_HW_INFO.Rows.Add(1, 0, 101);
            return true;
        }

        public bool SaveData()
        {
            return true;
        }

        public void Dispose()
        {
            _accountData.Dispose();
        }
    }

    internal static class Program
    {
        /// <summary>
        /// WinForms and the common dialogs need a single-threaded apartment.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Form form = new Form { Text = "AccountExample", ClientSize = new Size(320, 200) };
            Button liveButton = new Button { Text = "Live", Location = new Point(10, 10) };
            Button setupButton = new Button { Text = "Setup", Location = new Point(10, 40) };
            TreeView tree = new TreeView { Location = new Point(110, 10), Size = new Size(200, 180) };
            HierarchyNode site = new HierarchyNode("Site");
            site.Nodes.Add(new HierarchyNode("Camera 101"));
            tree.Nodes.Add(site);
            form.Controls.AddRange(new Control[] { liveButton, setupButton, tree });

            UIPermissionController permission = new UIPermissionController();
            // Each button must be marked as managed and given a category; only then does login
            // change its visibility.
            permission.SetIsManageTarget(liveButton, true);
            permission.SetCommandCategoryName(liveButton, "LIVE");
            permission.SetIsManageTarget(setupButton, true);
            permission.SetCommandCategoryName(setupButton, "SETUP");

            // Everything runs once, after the form is first shown. Closing the form at the end
            // makes Application.Run return, so the program exits after one pass.
            form.Shown += delegate
            {
                PermissionController controller = PermissionController.Instance;
                controller.LoadUserInfo(new ExampleAccountDataProvider());
                Console.WriteLine("Live button visible: {0}", liveButton.Visible);
                Console.WriteLine("Setup button visible: {0}", setupButton.Visible);

                CommandInfo info;
                QueryCommandParameter parameter = new QueryCommandParameter();
                parameter.Add("CameraId", 101);
                Console.WriteLine("QueryCommand LiveView: {0}", controller.QueryCommand("LiveView", parameter, out info));
                // Arguments are evaluated left to right, so LastErrorCode is read after the
                // QueryCommand call that set it.
                Console.WriteLine("QueryCommand LiveView without CameraId: {0}, error {1}", controller.QueryCommand("LiveView", new QueryCommandParameter(), out info), controller.LastErrorCode);
                Console.WriteLine("QueryCommand Unknown: {0}, error {1}", controller.QueryCommand("Unknown", parameter, out info), controller.LastErrorCode);

                EnableCameraInfoCollection cameras = controller.LogOnUserInfo.CameraPartition.EnableCameras;
                Console.WriteLine("Camera 101 enabled: {0}", cameras.Contains(0, 101));
                Console.WriteLine("Camera 999 enabled: {0}", cameras.Contains(0, 999));
                Console.WriteLine("Tree: {0} > {1}", site.Text, site.Nodes[0].Text);

                new Lorvolin.Bus.Asx.Logic.AsDB.RecoveryInfo();
                OperationLogWriter.Write("Live view opened", 1, 101, "EXAMPLE");
                PrintLastOperationLog();
                form.Close();
            };
            Application.Run(form);
        }

        /// <summary>
        /// 最後に書き込まれた操作ログを表示します。
        /// </summary>
        private static void PrintLastOperationLog()
        {
            // ConnectionStrings["AsDB"] gives null when the config has no such entry, and reading
            // ConnectionString then throws NullReferenceException.
            using (SqliteConnection connection = new SqliteConnection(System.Configuration.ConfigurationManager.ConnectionStrings["AsDB"].ConnectionString))
            using (SqliteCommand command = new SqliteCommand("SELECT * FROM T_OPERATION_LOG ORDER BY rowid DESC LIMIT 1", connection))
            {
                connection.Open();
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Every column is printed as name=value on one line.
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            Console.Write("{0}={1} ", reader.GetName(i), reader.GetValue(i));
                        }
                        Console.WriteLine();
                    }
                }
            }
        }
    }
}
