/*
 * xUnit tests for the PermissionController singleton, the account info collections,
 * UIPermissionController visibility and OperationLogWriter. TestAccountDataProvider builds one
 * user whose permitted command categories and all-cameras flag are chosen per test. The controller
 * is process-wide, so tests run one at a time. Dispose, which xUnit calls after each test, unloads
 * the user, so every test starts logged off.
 */
using System;
using System.Windows.Forms;
using Lorvolin.Bus.Asx.FW.Account;
using Lorvolin.Bus.Asx.FW.Commands;
using Lorvolin.Bus.Asx.Gui.GuiLib;
using Lorvolin.Bus.Asx.Logic.AsDB;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The caller's provider: one user with the given command categories and one camera partition.
    /// </summary>
    internal class TestAccountDataProvider : IAccountDataProvider
    {
        private readonly bool _allCameras;
        private readonly string[] _categories;

        /// <summary>
        /// Each category becomes one command row for operate level 2, the level given to the user.
        /// </summary>
        public TestAccountDataProvider(bool allCameras, params string[] categories)
        {
            _allCameras = allCameras;
            _categories = categories;
            AccountData = new AccountDataSet();
        }

        public AccountDataSet AccountData { get; private set; }

        public bool LoadData() { return LoadDataRemote(); }

        public bool LoadDataRemote()
        {
            AccountData.T_MUSER.Rows.Add(7, "operator", "secret");
            AccountData.T_MEQUIP_ACC_LEVEL.Rows.Add(1, "admin", "admin");
            AccountData.T_MOPERATE_LEVEL.Rows.Add(2);
            foreach (string category in _categories)
            {
                AccountData.T_MENABLE_COMMAND_INFO.Rows.Add(2, category);
            }
            // The third column is the all-cameras flag. CameraPermissionFollowsThePartition shows
            // that true enables every camera except 0.
            AccountData.T_MCAMERA_PART.Rows.Add(1, "Entrance", _allCameras, false);
            AccountData.T_MENABLE_HW_INFO.Rows.Add(1, 0, 101);
            return true;
        }

        public bool SaveData() { return true; }

        /// <summary>
        /// The data set is not disposed here.
        /// </summary>
        public void Dispose() { }
    }

    public class PermissionControllerTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, but Instance is the same object every
        /// time.
        /// </summary>
        private readonly PermissionController _controller = PermissionController.Instance;

        public void Dispose()
        {
            _controller.UnloadUserInfo();
        }

        private static QueryCommandParameter CameraParameter()
        {
            QueryCommandParameter parameter = new QueryCommandParameter();
            parameter.Add("CameraId", 101);
            return parameter;
        }

        [Fact]
        public void LoadedUserIsAskedForCategoriesAndCommands()
        {
            CommandInfo info;
            // This holds only because the previous test's Dispose logged the user off.
            Assert.False(_controller.QueryCommand("LiveView", CameraParameter(), out info));
            Assert.Equal(PermissionController.StatusUserLogOff, _controller.LastErrorCode);

            Assert.True(_controller.LoadUserInfo(new TestAccountDataProvider(false, "LIVE", "PLAYBACK")));
            Assert.Equal(7, _controller.LogOnUserInfo.UserSeq);
            Assert.True(_controller.QueryCommandCategory("PLAYBACK"));
            Assert.False(_controller.QueryCommandCategory("SETUP"));

            Assert.True(_controller.QueryCommand("LiveView", CameraParameter(), out info));
            Assert.Equal(CommandStatus.Ok, info.CommandStatus);
            // Without CameraId the query is refused even though LIVE is granted, and the code is
            // StatusCommandNotPermitted rather than not implemented.
            Assert.False(_controller.QueryCommand("LiveView", new QueryCommandParameter(), out info));
            Assert.Equal(PermissionController.StatusCommandNotPermitted, _controller.LastErrorCode);
            Assert.False(_controller.QueryCommand("Unknown", CameraParameter(), out info));
            Assert.Equal(PermissionController.StatusNotImplemented, _controller.LastErrorCode);
            Assert.False(_controller.QueryCommand("ChangeSetting", CameraParameter(), out info));
            // Here the out value is null, while the permitted LiveView query above filled it with
            // status Ok.
            Assert.Null(info);
        }

        [Fact]
        public void UnloadLogsTheUserOff()
        {
            _controller.LoadUserInfo(new TestAccountDataProvider(false, "LIVE"));
            // After unload, queries are denied, just as before any login.
            _controller.UnloadUserInfo();
            Assert.False(_controller.IsLogOn);
            Assert.False(_controller.QueryCommandCategory("LIVE"));
        }

        [Fact]
        public void CameraPermissionFollowsThePartition()
        {
            _controller.LoadUserInfo(new TestAccountDataProvider(false, "LIVE"));
            EnableCameraInfoCollection cameras = _controller.LogOnUserInfo.CameraPartition.EnableCameras;
            Assert.True(cameras.Contains(0, 101));
            Assert.False(cameras.Contains(0, 102));
            // Camera 0 and TargetEquipmentNotSelect never count as enabled; camera 0 stays
            // disabled even in the all-cameras partition below.
            Assert.False(cameras.Contains(0, 0));
            Assert.False(cameras.Contains(0, UIPermissionController.TargetEquipmentNotSelect));

            // Loading again without unloading replaces the logged-on user's data.
            _controller.LoadUserInfo(new TestAccountDataProvider(true, "LIVE"));
            cameras = _controller.LogOnUserInfo.CameraPartition.EnableCameras;
            Assert.True(cameras.Contains(0, 102));
            Assert.False(cameras.Contains(0, 0));
        }

        [Fact]
        public void LoadedValuesAreReadOnly()
        {
            _controller.LoadUserInfo(new TestAccountDataProvider(false, "LIVE"));
            AccessLevelInfo access = _controller.LogOnUserInfo.AccessLevelInfo;
            // Both the property setter and the Columns indexer refuse writes, and the loaded value
            // stays 1.
            Assert.Throws<DictionaryAccessViolationException>(() => access.AccessLevel = 3);
            Assert.Throws<DictionaryAccessViolationException>(() => access.Columns[0] = 3);
            Assert.Equal(1, access.AccessLevel);
        }

        [Fact]
        public void CollectionOfAnEmptySelectionIsEmptyAndOwnsAReplacingItem()
        {
            // Selecting from an empty table gives an empty collection rather than an error.
            Assert.Empty(new AccountInfoCollection<EnableCommandInfo>(new AccountDataSet().T_MENABLE_COMMAND_INFO.Select("OPERATE_LEVEL = 2")));

            _controller.LoadUserInfo(new TestAccountDataProvider(false, "LIVE", "PLAYBACK"));
            EnableCommandInfoCollection commands = _controller.LogOnUserInfo.OperateLevelInfo.EnableCommands;
            AccountInfoCollectionItem playback = commands[1];
            commands.RemoveAt(1);
            // An item moved from index 1 to index 0 keeps this collection as its parent.
            commands[0] = playback;
            Assert.Same(commands, playback.ParentCollection);
        }

        [Fact]
        public void UIPermissionControllerShowsManagedControlsOnlyWhilePermitted()
        {
            using (UIPermissionController permission = new UIPermissionController())
            using (Control allowed = new Control())
            using (Control denied = new Control())
            {
                permission.SetIsManageTarget(allowed, true);
                permission.SetCommandCategoryName(allowed, "LIVE");
                permission.SetIsManageTarget(denied, true);
                permission.SetCommandCategoryName(denied, "SETUP");
                // A managed control is hidden while nobody is logged on.
                Assert.False(allowed.Visible);

                _controller.LoadUserInfo(new TestAccountDataProvider(false, "LIVE"));
                // Visibility follows LoadUserInfo with no extra call: LIVE is granted, SETUP is
                // not.
                Assert.True(allowed.Visible);
                Assert.False(denied.Visible);

                _controller.UnloadUserInfo();
                Assert.False(allowed.Visible);
            }
        }

        [Fact]
        public void OperationLogWriterWritesTheUserOfTheOperation()
        {
            new RecoveryInfo();
            _controller.LoadUserInfo(new TestAccountDataProvider(false, "LIVE"));
            OperationLogWriter.Write("Live view opened", 1, 101, "SCREEN1");
            // Without a user ID argument, UserSeq comes from the logged-on user (7) and UserId is
            // NULL. In SQLite, concatenating NULL gives NULL, hence IFNULL.
            Assert.Equal("Live view opened|1|101|7||SCREEN1", Database.Scalar("SELECT Contents || '|' || EquipmentId || '|' || CameraId || '|' || UserSeq || '|' || IFNULL(UserId, '') || '|' || ScreenId FROM T_OPERATION_LOG ORDER BY OperationLogId DESC LIMIT 1"));

            OperationLogWriter.Write("Setting changed", 0, 0, "SCREEN2", "operator");
            // With a user ID given, that ID is stored and UserSeq is NULL instead.
            Assert.Equal("Setting changed|0|0||operator|SCREEN2", Database.Scalar("SELECT Contents || '|' || EquipmentId || '|' || CameraId || '|' || IFNULL(UserSeq, '') || '|' || UserId || '|' || ScreenId FROM T_OPERATION_LOG ORDER BY OperationLogId DESC LIMIT 1"));
        }
    }
}
