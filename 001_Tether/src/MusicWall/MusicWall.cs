/*
 * Shows the user's playlists as a grid of cover tiles and lets the user open, create, rename,
 * duplicate and delete them. OnCreate builds the grid, one shared create/rename dialog, a progress
 * spinner and an upgrade dialog. The nested adapter reads playlists from clsStaticFunctions.db,
 * builds each tile once, and wires tile taps and a per-tile popup menu back into the activity's
 * fields. The popup writes iPlayListID, bCopy and the name box before it shows the shared dialog,
 * and the save handler reads those same fields to choose insert, copy or rename. After each change
 * the grid gets a new adapter, so it reads the database again.
 */
using System;
using Android.App;
using Android.Widget;
using Android.OS;
using Android.Views;
using Android.Util;
using Android.Content;
using System.Collections.Generic;
using me.lanrovia.tether.DB.Tables;
using UniversalImageLoader.Core;
using Android.Graphics;
using UniversalImageLoader.Core.Display;
using me.lanrovia.tether.DB;
using UniversalImageLoader.Core.Listener;
using UniversalImageLoader.Core.Assist;
using me.lanrovia.tether.SDCardStorage;
using Java.IO;
using Android.Content.PM;
using System.Threading.Tasks;
using Android.Gms.Ads;
using Tether;
using me.lanrovia.tether.Billing;

namespace me.lanrovia.tether.MusicWall
{
    /// <summary>
    /// Activity that holds the grid and the dialogs. The nested adapter and listeners reach its
    /// private fields directly, which is how popup actions drive the shared editing dialog.
    /// </summary>
    [Activity (Label = "MusicWall")]
    class MusicWall : Activity
    {
        private GridView gridMusicWallItems;
        /// <summary>
        /// Target playlist for the editing dialog. A value of 0 means create a new playlist. Any
        /// other value is the local ID set by the tile popup menu, used for rename or as the source
        /// of a copy. Save resets it to 0.
        /// </summary>
        public int iPlayListID;
        private TextView lblPlayListEditingTitle;
        private EditText txtPlayListName;
        private Button btnSavePlayList;
        private Button btnCancelPlayListDialog;
        private Dialog dialogPlayListEditing;
        /// <summary>
        /// True only while the editing dialog is in duplicate mode. The popup's Duplicate item sets
        /// it, and both save and every dismiss clear it, so a later rename is not taken as a copy.
        /// </summary>
        private Boolean bCopy;
        /// <summary>
        /// Spinner shown while the MY LIBRARY tile scans storage. It is not cancelable, so the user
        /// waits until the scan task dismisses it.
        /// </summary>
        private ProgressDialog progressDialog;
        /// <summary>
        /// Upgrade dialog shown instead of the create dialog once the free playlist limit is
        /// reached. InitUnSubscribeDialog builds it once.
        /// </summary>
        private Dialog dialogUnSubscripe;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
                
            // Every handler in this class uses the same pattern. Any exception is reported to
            // Xamarin Insights and written with DataLogic.InsertError as class name, method name,
            // and message plus inner exception. It is then swallowed, so the screen stays open.
            try
            {
                //Setting Action Bar
                ActionBar.SetDisplayShowHomeEnabled(false);
                ActionBar.SetDisplayShowTitleEnabled(false);
                // The custom action bar layout supplies the title, back and new buttons that are
                // looked up from ActionBar.CustomView next.
                ActionBar.SetCustomView(Resource.Layout.ActionBar);
                ActionBar.SetDisplayShowCustomEnabled(true);


                TextView tvTitle = ActionBar.CustomView.FindViewById<TextView>(Resource.Id.ActionBar_txtTitle);
                tvTitle.Text = "Music Wall";


                //Back Button
                ImageButton imgbtnBack = ActionBar.CustomView.FindViewById<ImageButton>(Resource.Id.ActionBar_btnBack);
                imgbtnBack.Click += delegate(object sender, EventArgs e)
                {

                    // Back only closes this activity, which returns to whatever started it.
                    Finish();
                };

                //New button
                ImageButton imgBtnNew = ActionBar.CustomView.FindViewById<ImageButton>(Resource.Id.ActionBar_btnNew);
                imgBtnNew.Click += BtnNew_Click;



                // The content view must be set before the FindViewById calls below, because they
                // search this layout for the flyout menu, grid and ad views.
                SetContentView(Resource.Layout.MusicWall);

                //Lock the portrait mode
                RequestedOrientation = ScreenOrientation.Portrait;

                me.lanrovia.tether.FlyoutMenu.FlyOutContainer menu = FindViewById<me.lanrovia.tether.FlyoutMenu.FlyOutContainer>(Resource.Id.FlyOutMenuFlyOutContainer);
                // ManageFlyoutMenu gets this activity and the flyout container; the instance is
                // not kept in a field.
                me.lanrovia.tether.FlyoutMenu.ManageFlyoutMenu manageFlyots = new me.lanrovia.tether.FlyoutMenu.ManageFlyoutMenu(this,menu);

                gridMusicWallItems = (GridView)FindViewById(Resource.Id.musicwall_gridMusicWallItems);
                // Each new MusicWallSource loads the playlist list from the database again, so
                // assigning a new adapter is how this screen refreshes.
                gridMusicWallItems.Adapter = new MusicWallSource(this);



                //******************Edit PlayList Settings

                //Create the Play List Editing Dialog
                LayoutInflater dialoginflater = (LayoutInflater)this.GetSystemService(Android.Content.Context.LayoutInflaterService);
                // One dialog view serves create, rename and duplicate; only its title label and
                // name text change between modes.
                View dialogPlayListEditingView = dialoginflater.Inflate(Resource.Layout.PlayList_Editing_Dialog, null, false);


                dialogPlayListEditing = new Dialog(this, Resource.Style.dialoge_animation);
                dialogPlayListEditing.SetContentView(dialogPlayListEditingView );
                dialogPlayListEditing.SetCanceledOnTouchOutside(true);
                dialogPlayListEditing.Window.Attributes.Height = WindowManagerLayoutParams.WrapContent;

                // The dismiss handler resets the name box and copy flag whenever the dialog
                // closes, whether by save, cancel or a touch outside.
                dialogPlayListEditing.DismissEvent += DialogPlayListEditing_DismissEvent;


                //Get the items of the dialog
                lblPlayListEditingTitle = dialogPlayListEditingView.FindViewById<TextView>(Resource.Id.playlistediting_lblPlayListEditingTitle);
                txtPlayListName = dialogPlayListEditingView.FindViewById<EditText>(Resource.Id.playlistediting_txtPlayListName);
                btnSavePlayList = dialogPlayListEditingView.FindViewById<Button>(Resource.Id.playlistediting_btnSavePlayList);
                btnCancelPlayListDialog = dialogPlayListEditingView.FindViewById<Button>(Resource.Id.playlistediting_btnCanceldialog);


                //Add events handlers
                btnSavePlayList.Click += btnSavePlayList_Click;
                btnCancelPlayListDialog.Click += btnCancelPlayListDialog_Click;

                progressDialog = new ProgressDialog(this);
                progressDialog.Indeterminate = true;
                progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
                progressDialog.SetMessage("Scanning. Please wait...");
                // The text and non-cancelable state are fixed here, and the same instance is
                // reused for every library scan.
                progressDialog.SetCancelable(false);

                // Unsubscribed users get a banner ad loaded into adView. For subscribed users, the
                // ad container is shrunk to 0 by 0 pixels and pinned to the parent bottom, so it
                // takes no space.
                if (clsUserMetaData.IsSubscriped == false)
                {
                    AdView adView = (AdView)FindViewById(Resource.Id.adView);
                    AdRequest adRequest = new AdRequest.Builder().Build();
                    adView.LoadAd(adRequest);
                }
                else
                {
                    RelativeLayout.LayoutParams layoutParams = new RelativeLayout.LayoutParams(0, 0);
                    layoutParams.AddRule(LayoutRules.AlignParentBottom);
                    LinearLayout layoutAd = FindViewById<LinearLayout>(Resource.Id.musicwall_ad);
                    layoutAd.LayoutParameters = layoutParams;
                }
                // Built once here. BtnNew_Click shows dialogUnSubscripe, so it must exist before
                // the New button can be used.
                InitUnSubscribeDialog();
            }
            catch (Exception ee)
            {
                Xamarin.Insights.Report(ee);
                DataLogic.InsertError("MusicWall", "OnCreate", ee.Message + "---" + ee.InnerException);
            }
        }

        private void InitUnSubscribeDialog()
        {
            try
            {
                DisplayMetrics displaymetrics = this.Resources.DisplayMetrics;
                // Screen width in pixels, used to make the dialog 90 percent wide. On a screen
                // 1080 pixels wide that is (int)(1080 * 0.9) = 972.
                int width = displaymetrics.WidthPixels;
               

                //Create the dialog
                LayoutInflater dialoginflater = (LayoutInflater)this.GetSystemService(Android.Content.Context.LayoutInflaterService);
                View view = dialoginflater.Inflate(Resource.Layout.CubUnsubscripeDialog, null);


                dialogUnSubscripe = new Dialog(this, Resource.Style.dialoge_animation);
                dialogUnSubscripe.SetContentView(view);
                dialogUnSubscripe.SetCanceledOnTouchOutside(true);
                dialogUnSubscripe.Window.Attributes.Height = WindowManagerLayoutParams.WrapContent;

                dialogUnSubscripe.Window.Attributes.Width = (int)(width * 0.9);

                TextView btnlUpgrade = view.FindViewById<TextView>(Resource.Id.unsubscripe_btnUpgrade);

                btnlUpgrade.Click += delegate(object sender, EventArgs e)
                {
                    Intent intent = new Intent(this, typeof(me.lanrovia.tether.Billing.Billing));
                    intent.PutExtra("Type", "FirstBillingTetherSub");
                    // Opens the Billing activity with Type set to FirstBillingTetherSub and
                    // request code 5, then closes this dialog.
                    StartActivityForResult(intent, 5);
                    dialogUnSubscripe.Dismiss();
                };

                TextView bntCancel = view.FindViewById<TextView>(Resource.Id.unsubscripe_btnCancel);
                bntCancel.Click += delegate(object sender, EventArgs e)
                {
                    dialogUnSubscripe.Dismiss();
                };


                TextView tvCaption = view.FindViewById<TextView>(Resource.Id.unsubscripe_tvCaption);
                TextView tvTitle = view.FindViewById<TextView>(Resource.Id.unsubscripe_tvTitle);

                // The wording depends on the subscription status string. Statuses 3, 10 and 20
                // show the verify-email text, hide the upgrade button and relabel cancel as OK.
                // Status 2 shows the upgrade text with an empty title. Any other status, or a
                // subscribed user, keeps the layout's own text.
                if (clsUserMetaData.IsSubscriped == false)
                {
                    if (clsStaticFunctions.UserSubscriptionStatus == "3" || clsStaticFunctions.UserSubscriptionStatus == "10" ||
                        clsStaticFunctions.UserSubscriptionStatus == "20")
                    {
                        tvCaption.Text = "PLEASE VERIFY YOUR EMAIL TO";
                        tvTitle.Text = "BEGIN 60 DAY FREE TRIAL. \r\n";
                        btnlUpgrade.Visibility = ViewStates.Invisible;
                        bntCancel.Text = "OK";
                    }

                    else if (clsStaticFunctions.UserSubscriptionStatus == "2")
                    {
                        tvCaption.Text = "PLEASE UPGRADE TO PREMIUM VERSION NOW.\r\n";
                        tvTitle.Text = "";

                    }
                }
        }
            catch (Exception ee)
            {
                Xamarin.Insights.Report(ee);
                DataLogic.InsertError("MusicWall", "InitUnSubscribeDialog", ee.Message + "---" + ee.InnerException);
            }

        }


        #region "Edit PlayList Methods & Events"

        /// <summary>
        /// Runs on every close of the editing dialog, so the next open starts with an empty name
        /// and copy mode off. Code that wants a prefilled name sets it after this, before showing
        /// the dialog again.
        /// </summary>
        void DialogPlayListEditing_DismissEvent(object sender, EventArgs e)
        {
            try
            {
                txtPlayListName.Text = "";
                bCopy = false;
            }
            catch (Exception ee)
            {
                Xamarin.Insights.Report(ee);
                DataLogic.InsertError("MusicWall", "dialogPlayListEditing_DismissEvent", ee.Message + "---" + ee.InnerException);
            }
        }

        void btnCancelPlayListDialog_Click(object sender, EventArgs e)
        {
            try
            {
                dialogPlayListEditing.Dismiss();
            }
            catch (Exception ee)
            {
                Xamarin.Insights.Report(ee);
                DataLogic.InsertError("MusicWall", "btnCancelPlayListDialog_Click", ee.Message + "---" + ee.InnerException);
            }
        }

        /// <summary>
        /// Returns true only when the name is not blank after trimming and the database check
        /// passes. A name of spaces only, such as "  ", trims to "" and is rejected. In duplicate
        /// mode the check gets ID 0, as for a new playlist; for a rename it gets iPlayListID. A
        /// false result from CheckPlayListNameExist blocks the save with the already-exist toast,
        /// and an exception also counts as invalid.
        /// </summary>
        bool Validation()
        {
            try
            {
                if (txtPlayListName.Text.Trim() == "")
                {
                    Toast.MakeText(Application.Context, "Please, Type Playlist Name", ToastLength.Short).Show();
                    return false;
                }

                if (!clsStaticFunctions.db._PlayListDB.CheckPlayListNameExist(bCopy ? 0 : iPlayListID, txtPlayListName.Text))
                {
                    Toast.MakeText(Application.Context, "Playlist Name Already Exist", ToastLength.Short).Show();
                    return false;
                }

                return true;
            }
            catch (Exception ee)
            {
                Xamarin.Insights.Report(ee);
                DataLogic.InsertError("MusicWall", "Validation", ee.Message + "---" + ee.InnerException);
                return false;

            }
        }

        /// <summary>
        /// Chooses the action from the shared fields. An iPlayListID of 0 inserts a new playlist,
        /// and this is checked first, so it wins even if bCopy is set. A nonzero ID with bCopy
        /// copies that playlist under the typed name; otherwise the playlist is renamed. Each
        /// branch resets iPlayListID to 0, rebuilds the adapter so the grid shows the change,
        /// clears the name box and dismisses the dialog.
        /// </summary>
        void btnSavePlayList_Click(object sender, EventArgs e)
        {
            try
            {
                // Validation shows its own toast, so a failed check just leaves the dialog open
                // for the user to correct.
                if (!Validation()) return;

                if (iPlayListID == 0)
                {
                    clsStaticFunctions.db._PlayListDB.InsertPlayList(txtPlayListName.Text);
                    iPlayListID = 0;

                    gridMusicWallItems.Adapter = new MusicWallSource(this);
                    txtPlayListName.Text = "";
                    dialogPlayListEditing.Dismiss();

                }
                else if (bCopy == true)
                {
                    clsStaticFunctions.db._PlayListDB.CopyPlayList(iPlayListID, txtPlayListName.Text);
                    iPlayListID = 0;
                    bCopy = false;
                    gridMusicWallItems.Adapter = new MusicWallSource(this);
                    txtPlayListName.Text = "";
                    dialogPlayListEditing.Dismiss();
                    gridMusicWallItems.Adapter = new MusicWallSource(this);
                }
                else
                {
                    clsStaticFunctions.db._PlayListDB.RenamePlayList(iPlayListID, txtPlayListName.Text);
                    iPlayListID = 0;
                    gridMusicWallItems.Adapter = new MusicWallSource(this);
                    txtPlayListName.Text = "";
                    dialogPlayListEditing.Dismiss();
                    gridMusicWallItems.Adapter = new MusicWallSource(this);
                }
            }
            catch (Exception ee)
            {
                Xamarin.Insights.Report(ee);
                DataLogic.InsertError("MusicWall", "btnSavePlayList_Click", ee.Message + "---" + ee.InnerException);
            }
        }

        #endregion

        /// <summary>
        /// Unsubscribed users with 5 or more playlists see the upgrade dialog instead. For example,
        /// with 4 playlists the create dialog opens, but with 5 it does not. For subscribed users
        /// the &amp;&amp; stops before the count query, so it never runs.
        /// </summary>
        void BtnNew_Click(object sender, EventArgs e)
        {
            try
            {
                //Check user is not subscriped
                if (!clsUserMetaData.IsSubscriped && clsStaticFunctions.db._PlayListDB.SelectPlayListsCount() >= 5)
                {
                    dialogUnSubscripe.Show();
                    return;
                }
                
                //Open the playlist editing dialog
                iPlayListID = 0;
                // With iPlayListID just set to 0, saving this dialog inserts a new playlist
                // instead of renaming or copying.
                lblPlayListEditingTitle.Text = "Create Playlist";
                txtPlayListName.Text = "";
                dialogPlayListEditing.Show();
           
            
            }
            catch (Exception ee)
            {
                Xamarin.Insights.Report(ee);
                DataLogic.InsertError("MusicWall", "BtnNew_Click", ee.Message + "---" + ee.InnerException);
            }


        }

        protected override void OnDestroy()
        {
            try
            {
                base.OnDestroy();
                this.Finish();
                GC.Collect();
            }
            catch (Exception ee)
            {
                Xamarin.Insights.Report(ee);
                DataLogic.InsertError("MusicWall", "OnDestroy", ee.Message + "---" + ee.InnerException);
            }

        }

        #region "Wall Adapter"
        /// <summary>
        /// Grid adapter over the playlists read from the database when it is constructed. It never
        /// reads them again, so callers replace it with a new instance after any change.
        /// </summary>
        public class MusicWallSource : BaseAdapter<PlayLists>
        {

            MusicWall main;
            List<PlayLists> lstPlayLists;
            /// <summary>
            /// Built tile views keyed by the playlist's external ID. Once a tile is built, every
            /// later GetView for that playlist returns it with the text, cover and click listeners
            /// it was first given.
            /// </summary>
            Dictionary<long, View> dic;

            UniversalImageLoader.Core.ImageLoader imageLoader;
            /// <summary>
            /// Shared options for every cover: a stub drawable while loading, a
            /// RoundedBitmapDisplayer with radius 0, and disk caching.
            /// </summary>
            DisplayImageOptions options;



            public MusicWallSource(MusicWall _main)
            {
                try
                {
                    main = _main;
                    // Read once here; Count, the indexer and GetView all index into this list.
                    lstPlayLists = clsStaticFunctions.db._PlayListDB.SelectPlayLists();
                    //Image loader settings
                    imageLoader = ImageLoader.Instance;
                    options = new DisplayImageOptions.Builder()
                        .ShowImageOnLoading(Resource.Drawable.DefaultInitialImage) //Stub image
                                            .Displayer(new RoundedBitmapDisplayer(0))
                            .CacheOnDisk(true)

                        .Build();

                    dic = new Dictionary<long, View>();

                }
                catch (Exception ee)
                {
                    Xamarin.Insights.Report(ee);
                    DataLogic.InsertError("MusicWallSource", "MusicWallSource Const.", ee.Message + "---" + ee.InnerException);
                }
            }

            public override int Count
            {
                get
                {

                    return lstPlayLists.Count;
                }
            }

            public override PlayLists this[int position]
            {
                get
                {

                    return lstPlayLists[position];

                }
            }

            /// <summary>
            /// The ID is just the row position, so it follows the position rather than the
            /// playlist.
            /// </summary>
            public override long GetItemId(int position)
            {
                return position;
            }

            /// <summary>
            /// Returns the cached tile for the playlist if there is one. Otherwise it inflates
            /// MusicWall_Item, fills in the name and cover, stores the IDs in hidden text views and
            /// tags, attaches the tap and menu listeners, and caches the tile. A recycled
            /// convertView is replaced in both branches, so each playlist keeps its own view.
            /// </summary>
            public override View GetView(int position, View convertView, ViewGroup parent)
            {

                try
                {
                    PlayLists item = lstPlayLists[position];

                    View itemView = convertView;

                    if (dic.ContainsKey(item.UserPlaylistExternalID))
                    {
                        itemView = dic[item.UserPlaylistExternalID];
                    }
                    else
                    {
                        itemView = LayoutInflater.From(main).Inflate(Resource.Layout.MusicWall_Item, null, false);

                        TextView tvName = itemView.FindViewById<TextView>(Resource.Id.musicwallitem_txtName);
                        ImageView imgCover = itemView.FindViewById<ImageView>(Resource.Id.musicwallitem_imgCover);

                        ImageView imgMenu = itemView.FindViewById<ImageView>(Resource.Id.musicwallitem_imgMenu);

                        tvName.Text = item.UserPlaylist_Name;

                        // Cover rules: MY LIBRARY always uses a fixed drawable. PURCHASED uses its
                        // own drawable when it has no items and otherwise loads the first item's
                        // UPDetail_ImageURL. Any other playlist loads its first item's image, or
                        // shows the fire drawable when its item list is null or empty. Images load
                        // asynchronously with the shared options, and the listener callbacks do
                        // nothing.
                        if (item.UserPlaylist_Name == "MY LIBRARY")
                        {
                            imgCover.SetImageResource(Resource.Drawable.musicwall_mylibrary);
                        }
                        else if (item.UserPlaylist_Name == "PURCHASED")
                        {
                            if (clsStaticFunctions.db._PlayListDB.SelectPlayListItems(item.UserPlaylistExternalID) == null ||
                                clsStaticFunctions.db._PlayListDB.SelectPlayListItems(item.UserPlaylistExternalID).Count == 0)
                            {
                                imgCover.SetImageResource(Resource.Drawable.musicwall_purchase);
                            }
                            else
                            {
                                //Load photo
                                imageLoader.DisplayImage(clsStaticFunctions.db._PlayListDB.SelectPlayListItems(item.UserPlaylistExternalID)[0].UPDetail_ImageURL,
                                    imgCover, options, new ImageLoadingListener(
                                (string imageUri, View view, Bitmap loadedImage) =>
                                {

                                },
                      (string imageUri, View view) =>
                      {

                      },
                      (string imageUri, View view, FailReason failReason) =>
                      {

                      },
                      (string imageUri, View view) =>
                      {
                      }), new ImageLoadingProgressListener(
                          (string imageUri, View view, int current, int total) =>
                          {

                          }));
                            }
                        }
                        else
                        {
                            if (clsStaticFunctions.db._PlayListDB.SelectPlayListItems(item.UserPlaylistExternalID) != null &&
                                clsStaticFunctions.db._PlayListDB.SelectPlayListItems(item.UserPlaylistExternalID).Count > 0)
                            {
                                //Load photo
                                imageLoader.DisplayImage(clsStaticFunctions.db._PlayListDB.SelectPlayListItems(item.UserPlaylistExternalID)[0].UPDetail_ImageURL,
                                    imgCover, options, new ImageLoadingListener(
                                (string imageUri, View view, Bitmap loadedImage) =>
                                {

                                },
                      (string imageUri, View view) =>
                      {

                      },
                      (string imageUri, View view, FailReason failReason) =>
                      {

                      },
                      (string imageUri, View view) =>
                      {
                      }), new ImageLoadingProgressListener(
                          (string imageUri, View view, int current, int total) =>
                          {

                          }));
                            }
                            else
                            {
                                imgCover.SetImageResource(Resource.Drawable.musicwall_fire);
                            }
                        }

                        TextView tvID = itemView.FindViewById<TextView>(Resource.Id.musicwallitem_txtPlaylistID);
                        TextView tvLocalID = itemView.FindViewById<TextView>(Resource.Id.musicwallitem_txtPlaylistLocalID);
                        tvID.Text = item.UserPlaylistLocalID.ToString();
                        tvLocalID.Text = item.UserPlaylistExternalID.ToString();

                        // The menu icon's tag holds the local ID as a string. MenuOnClickListener
                        // parses it back to an int for HandelPopupMenu, so the tag must stay
                        // numeric.
                        imgMenu.Tag = item.UserPlaylistLocalID.ToString();
                        imgMenu.SetOnClickListener(new MenuOnClickListener(this));

                        // The tile's tag holds the external ID; the tap listener itself keeps the
                        // PlayLists item captured here.
                        itemView.Tag = item.UserPlaylistExternalID.ToString();
                        itemView.SetOnClickListener(new CellOnClickListener(main, item));

                        // Add would throw on a duplicate key, but the ContainsKey check above
                        // means each external ID is added only once.
                        dic.Add(item.UserPlaylistExternalID, itemView);
                    }

                    return itemView;
                }
                catch (Exception ee)
                {
                    Xamarin.Insights.Report(ee);
                    DataLogic.InsertError("MusicWallSource", "GetView", ee.Message + "---" + ee.InnerException);
                    // On failure the grid still gets a view: the recycled one if there is one,
                    // otherwise an empty View.
                    return convertView ?? new View(main);
                }
            }


            /// <summary>
            /// Prepares and shows a tile's popup menu. It first writes the playlist ID and current
            /// name into the activity, so Rename opens the dialog prefilled and the save renames
            /// that playlist. Duplicate also sets bCopy and replaces the name with "Duplicate of "
            /// plus the original. If the ID matches no playlist, nothing is shown. iPlayListID
            /// stays set until a save or the New button resets it.
            /// </summary>
            void HandelPopupMenu(int iPlayListID, PopupMenu popup)
            {
                try
                {
                    main.iPlayListID = iPlayListID;

                    PlayLists playlist = clsStaticFunctions.db._PlayListDB.SelectPlayListByID(iPlayListID);

                    if (playlist != null)
                    {


                        main.txtPlayListName.Text = playlist.UserPlaylist_Name;

                        popup.MenuInflater.Inflate(Resource.Menu.Mus_playlisteditmenu, popup.Menu);

                        // Rename and Delete appear only for playlists the user created; Duplicate
                        // keeps the visibility the menu resource gives it.
                        if (playlist.UserPlaylist_UserCreated)
                        {
                            popup.Menu.FindItem(Resource.Id.musicitemrename_btnMusicItemRenameMenu).SetVisible(true);
                            popup.Menu.FindItem(Resource.Id.musicwallitem_btnMusicItemDelete).SetVisible(true);
                        }
                        else
                        {
                            popup.Menu.FindItem(Resource.Id.musicitemrename_btnMusicItemRenameMenu).SetVisible(false);
                            popup.Menu.FindItem(Resource.Id.musicwallitem_btnMusicItemDelete).SetVisible(false);
                        }

                        // The handler captures the playlist looked up above, so each action works
                        // on the tile whose menu was opened.
                        popup.MenuItemClick += (s1, arg1) =>
                        {
                            if (arg1.Item.ItemId == Resource.Id.musicitemrename_btnMusicItemRenameMenu)
                            {

                                main.lblPlayListEditingTitle.Text = "Rename Playlist";
                                main.dialogPlayListEditing.Show();

                            }
                            else if (arg1.Item.ItemId == Resource.Id.musicitemrename_btnMusicItemDuplicateMenu)
                            {
                                main.bCopy = true;

                                main.lblPlayListEditingTitle.Text = "Duplicate Playlist";
                                main.txtPlayListName.Text = "Duplicate of " + playlist.UserPlaylist_Name;
                                main.dialogPlayListEditing.Show();


                            }
                            else if (arg1.Item.ItemId == Resource.Id.musicwallitem_btnMusicItemDelete)
                            {

                                AlertDialog.Builder alert = new AlertDialog.Builder(main);
                                alert.SetMessage(playlist.UserPlaylist_Name + " playlist will be deleted.");

                                // Deletion uses both the external and the local ID, and the
                                // adapter is then rebuilt so the tile disappears. The alert has no
                                // negative button, so backing out of it leaves the playlist in
                                // place.
                                alert.SetPositiveButton("OK", (senderAlert, args) =>
                                {

                                    clsStaticFunctions.db._PlayListDB.DeletePlayList(playlist.UserPlaylistExternalID, playlist.UserPlaylistLocalID);
                                    main.gridMusicWallItems.Adapter = new MusicWallSource(main);

                                });


                                Dialog dialog = alert.Create();
                                dialog.Show();


                            }
                        };

                        popup.Show();
                    }

                }
                catch (Exception ee)
                {
                    Xamarin.Insights.Report(ee);
                    DataLogic.InsertError("MusicWallSource", "HandelPopupMenu", ee.Message + "---" + ee.InnerException);
                }

            }

            /// <summary>
            /// Does the same as MenuOnClickListener.OnClick: parses the local ID from the sender's
            /// tag and opens a popup anchored to that view.
            /// </summary>
            void btnMusicWallMenu_Click(object sender, EventArgs e)
            {

                try
                {
                    int iPlayListID = int.Parse(((ImageView)sender).Tag.ToString());

                    PopupMenu popup = new PopupMenu(main, (ImageView)sender);

                    HandelPopupMenu(iPlayListID, popup);

                }
                catch (Exception ee)
                {
                    Xamarin.Insights.Report(ee);
                    DataLogic.InsertError("MusicWallSource", "btnMusicWallMenu_Click", ee.Message + "---" + ee.InnerException);
                }

            }

            // Implementing the View.IOnClickListener interface
            private class CellOnClickListener : Java.Lang.Object, View.IOnClickListener
            {
                private MusicWall main;
                private PlayLists item;

                public CellOnClickListener(MusicWall main, PlayLists item)
                {
                    this.main = main;
                    this.item = item;

                }

                /// <summary>
                /// A MY LIBRARY tile scans device storage before opening MyLibrary. Any other tile
                /// opens MusicWallItems with the playlist's external ID and name as the PlaylistID
                /// and PlaylistName extras.
                /// </summary>
                public void OnClick(View v)
                {

                    try
                    {

                        if (item.UserPlaylist_Name == "MY LIBRARY")
                        {
                            main.progressDialog.Show();

                            // The shared static lists are replaced with empty ones before the
                            // scan, so results from an earlier scan do not carry over.
                            clsStaticFunctions.Storage_Paths = new List<string>();
                            clsStaticFunctions.AudioFolders = new List<File>();
                            clsStaticFunctions.AudioFiles = new List<File>();

                            // The scan runs off the UI thread on a Task while the spinner shows.
                            // The finally block dismisses the spinner whether the scan succeeds or
                            // fails.
                            Task task = new Task(() =>
                            {
                                try
                                {
                                SDCardStorages Storage = new SDCardStorages();



                                // The absolute path of each storage location is added to
                                // Storage_Paths. A null or empty dictionary and null File values
                                // are skipped.
                                Dictionary<string, File> Dic = Storage.getAllStorageLocations();


                                if ((Dic != null) && (Dic.Count > 0))
                                {


                                    foreach (KeyValuePair<string, File> item in Dic)
                                    {
                                        File f = null;

                                        f = item.Value;

                                        if (f != null)
                                        {
                                            clsStaticFunctions.Storage_Paths.Add(f.AbsolutePath);
                                        }

                                    }
                                }


                                // Two passes run over the same paths, one created with Directory
                                // and one with File. MyLibrary is started only after both calls
                                // return.
                                FilesLoader loader = new FilesLoader("Directory");
                                loader.CreateFilesList(clsStaticFunctions.Storage_Paths);

                                FilesLoader loaderfile = new FilesLoader("File");
                                loaderfile.CreateFilesList(clsStaticFunctions.Storage_Paths);

                                Intent ActivityMusicWallItems2 = new Intent(main, typeof(MyLibrary));
                                main.StartActivity(ActivityMusicWallItems2);
                                }
                                catch (Exception ee)
                                {
                                    Xamarin.Insights.Report(ee);
                                    DataLogic.InsertError("MusicWallSource -- CellOnClickListener", "OnClick", ee.Message + "---" + ee.InnerException);
                                }
                                finally
                                {
                                    main.progressDialog.Dismiss();
                                }
                            });

                            task.Start();



                        }
                        else
                        {
                            Intent ActivityMusicWallItems = new Intent(main, typeof(MusicWallItems));
                            ActivityMusicWallItems.PutExtra("PlaylistID", item.UserPlaylistExternalID);
                            ActivityMusicWallItems.PutExtra("PlaylistName", item.UserPlaylist_Name);
                            main.StartActivity(ActivityMusicWallItems);
                        }
                    }
                    catch (Exception ee)
                    {
                        Xamarin.Insights.Report(ee);
                        DataLogic.InsertError("MusicWallSource -- CellOnClickListener", "OnClick", ee.Message + "---" + ee.InnerException);
                    }

                }
            }


            // Implementing the View.IOnClickListener interface
            private class MenuOnClickListener : Java.Lang.Object, View.IOnClickListener
            {
                /// <summary>
                /// Holds the adapter, not the activity; the activity is reached as main.main to
                /// give the popup its context.
                /// </summary>
                MusicWallSource main;

                public MenuOnClickListener(MusicWallSource main)
                {
                    this.main = main;

                }

                /// <summary>
                /// Builds the popup for the tapped menu icon. The tag set in GetView holds the
                /// local ID, which is parsed and passed on with a new PopupMenu anchored to the
                /// icon.
                /// </summary>
                public void OnClick(View v)
                {

                    try
                    {
                        int iPlayListID = int.Parse(((ImageView)v).Tag.ToString());

                        PopupMenu popup = new PopupMenu(main.main, (ImageView)v);

                        main.HandelPopupMenu(iPlayListID, popup);
                    }
                    catch (Exception ee)
                    {
                        Xamarin.Insights.Report(ee);
                        DataLogic.InsertError("MusicWallSource -- MenuOnClickListener", "OnClick", ee.Message + "---" + ee.InnerException);
                    }
                }
            }


        }

        #endregion


    }
}
