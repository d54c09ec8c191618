/*
 * Shows the tracks of one archive entry, fetched from the web API, and lets the user play a track,
 * share its YouTube link, or add it to a user-created local playlist. OnCreate reads the
 * "ArchiveSubDetailsName" and "ArchiveSubID" extras and calls FillList, which fetches
 * synchronously, deserializes the JSON and binds ArchiveSubDetailsListSource. The same list is
 * also stored in clsStaticFunctions.ArchiveSubDetailsResult. Tapping a row opens Player with a row
 * index. The overflow menu either shares the link or calls InitPlaylistsDialog, which builds a new
 * dialog and refreshes the activity's lstPlayLists. vwOnClick later indexes lstPlayLists by row
 * position, so InitPlaylistsDialog must run before the dialog is shown. Exceptions are reported to
 * Insights and DataLogic.InsertError and then swallowed.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Await.Social;
using Await.Social.Youtube.Services;
using Await.Social.Youtube.Models.Request.Channel;
using Google.YouTube.Player;
using Facebook;
using Facebook.Model;
using System.Net.Http.Headers;
using System.Net.Http;
using Newtonsoft.Json;
using System.Net;
using UniversalImageLoader.Core;
using Google.YouTube;
using Android.Support.V4.Widget;
using Tether;
using me.lanrovia.tether.DB.Tables;

namespace me.lanrovia.tether.LiveArchive
{
	[Activity (Label = "ArchiveSubDetails")]			
	public class ArchiveSubDetails : Activity
	{
		/// <summary>
		/// Bound to its adapter only in FillList, and only when the API returns a non-empty list.
		/// </summary>
		ListView lstArchiveSubDetails;
		/// <summary>
		/// Archive entry ID sent to the API; 0 when the intent carries no "ArchiveSubID" extra.
		/// </summary>
		int iArchiveSub = 0;
		/// <summary>
		/// Public so the nested adapter and listener classes can show and dismiss it; each
		/// InitPlaylistsDialog call replaces it with a new Dialog.
		/// </summary>
		public Dialog dialogChoosePlayList;
		protected override void OnCreate (Android.OS.Bundle savedInstanceState)
		{			
			base.OnCreate (savedInstanceState);			
			// Any failure here is logged and swallowed, so the activity stays open, possibly with
			// an empty list.
			try
			{			   
                #region ActionBar
                // Replaces the default icon and title with the custom ActionBar layout; its back,
                // home and header views are looked up from that custom view.
                this.ActionBar.SetDisplayShowHomeEnabled(false);
                this.ActionBar.SetDisplayShowTitleEnabled (false);
                this.ActionBar.SetCustomView(Resource.Layout.ActionBar);
                this.ActionBar.SetDisplayShowCustomEnabled(true);             
                TextView txtHeader = ActionBar.CustomView.FindViewById<TextView>(Resource.Id.txtCustomHeader);
                // Null when the extra is missing, leaving the header empty.
                string sArchiveName = Intent.GetStringExtra("ArchiveSubDetailsName");
                txtHeader.Text = sArchiveName;
                ImageButton btnBack = ActionBar.CustomView.FindViewById<ImageButton>(Resource.Id.btn_back);
                    btnBack.Click += delegate {
                        Finish();
                    };
                ImageButton btnHome = ActionBar.CustomView.FindViewById<ImageButton>(Resource.Id.btn_home);
                btnHome.Click += delegate
                {
                    // Started without clear flags, so this activity stays in the back stack under
                    // Home.
                    Intent i = new Intent(this.ApplicationContext, typeof(me.lanrovia.tether.Home.Home));
                    this.StartActivity(i);					
                };
                #endregion

				// Must come before FindViewById for the list, which searches this content view.
				SetContentView (Resource.Layout.ArchiveSubDetails);
				this.RequestedOrientation = ScreenOrientation.Portrait;

				iArchiveSub = Intent.GetIntExtra("ArchiveSubID",0);

				lstArchiveSubDetails = (ListView)FindViewById(Resource.Id.lstArchiveSubDetails);
				// Runs on the UI thread and blocks it until the HTTP response has been read.
				FillList ();
			}
			catch(Exception e)
			{
				Xamarin.Insights.Report(e);
				DataLogic.InsertError ("ArchiveSubDetails", "OnCreate", e.Message + "---" + e.InnerException);
			}

		}
		/// <summary>
		/// Rebuilds the whole playlist picker for one track and stores it in dialogChoosePlayList
		/// without showing it; callers call Show. It reloads lstPlayLists, and PlayListsSource
		/// loads its own list with the same query, so row positions in both lists match.
		/// </summary>
		public void InitPlaylistsDialog(TetherWebAPI_GetArchiveSubDetailsList_Result item)
		{
			try
			{				
				lstPlayLists = clsStaticFunctions.db._PlayListDB.SelectPlayListsUserCreated();

				LayoutInflater layoutInflater = (LayoutInflater)GetSystemService("layout_inflater");
				View view = layoutInflater.Inflate(Resource.Layout.PopupPlayListChoose2, null, false);						
				Android.Widget.ListView lstItems = (Android.Widget.ListView)view.FindViewById(Resource.Id.lstAllPlaylists);				
				ImageButton btnAddNewPlaylist = view.FindViewById<ImageButton>(Resource.Id.btnAddNewPlaylist);
				Button btnSaveNewPlaylist = view.FindViewById<Button>(Resource.Id.btnAddNewPlaylist2);
				EditText txtNewPlaylist = view.FindViewById<EditText>(Resource.Id.txtNewPlaylist);

				// The plus button hides itself and reveals the name field and save button.
				btnAddNewPlaylist.Click += (object sender, EventArgs e) => {
					btnSaveNewPlaylist.Visibility = Android.Views.ViewStates.Visible;
					txtNewPlaylist.Visibility = Android.Views.ViewStates.Visible;
					btnAddNewPlaylist.Visibility = Android.Views.ViewStates.Invisible;
				};

				btnSaveNewPlaylist.Click += (object sender, EventArgs e) => {
					string sNewPLayList = txtNewPlaylist.Text.Trim();
					// Empty or whitespace-only names are ignored because the text is trimmed
					// first.
					if(sNewPLayList == "")
						return;

					clsStaticFunctions.db._PlayListDB.InsertPlayList(sNewPLayList);

					btnSaveNewPlaylist.Visibility = Android.Views.ViewStates.Invisible;
					txtNewPlaylist.Visibility = Android.Views.ViewStates.Invisible;
					btnAddNewPlaylist.Visibility = Android.Views.ViewStates.Visible;

					lstPlayLists = clsStaticFunctions.db._PlayListDB.SelectPlayListsUserCreated();
					// Dismisses the current dialog, then rebuilds it so the new playlist appears
					// as a row, then shows the new dialog object that InitPlaylistsDialog stored
					// in the field.
					dialogChoosePlayList.Dismiss();
					InitPlaylistsDialog(item);
					dialogChoosePlayList.Show();
				};

				// The adapter carries the track, so tapping any playlist row adds this track to
				// that playlist.
				lstItems.Adapter = new PlayListsSource(this,item);
				
				dialogChoosePlayList = new Dialog(this, Resource.Style.CalendarDialog);
				dialogChoosePlayList.SetContentView(view);
				dialogChoosePlayList.SetCanceledOnTouchOutside(true);
				// Makes the dialog only as tall as the playlist list and its controls.
				dialogChoosePlayList.Window.Attributes.Height = WindowManagerLayoutParams.WrapContent;
			}
			catch(Exception e)
			{
				Xamarin.Insights.Report(e);
				DataLogic.InsertError ("ArchiveSubDetails", "InitPlaylistsDialog", e.Message + "---" + e.InnerException);
			}
		}
		/// <summary>
		/// Fetches the track list for iArchiveSub and reacts to the HTTP status: OK binds the list,
		/// and 500, 401 and 426 each show a different alert.
		/// </summary>
		public void FillList()
		{
			try
			{
				List<TetherWebAPI_GetArchiveSubDetailsList_Result> _lst = null;

				var response = DataLogic.GetArchiveSubDetailsList(iArchiveSub);
				
				switch(response.StatusCode)
				{
					case HttpStatusCode.OK:
						// Blocks on the body read with .Result instead of awaiting it.
						var content = response.Content.ReadAsStringAsync().Result;

						_lst = JsonConvert.DeserializeObject<List<TetherWebAPI_GetArchiveSubDetailsList_Result>>(content);

						// A null or empty result leaves the ListView without an adapter, and no
						// message is shown.
						if(_lst != null && _lst.Count > 0)
						{
							lstArchiveSubDetails.Adapter = new ArchiveSubDetailsListSource(this,_lst);
							// Kept in a static field as well as the adapter; the Player intent
							// carries only an index.
							clsStaticFunctions.ArchiveSubDetailsResult = _lst;
						}
						break;
					
					case HttpStatusCode.InternalServerError:
						clsStaticFunctions.DisplayAlertDialog(this,"Sorry!! Something went wrong!! Please try again later.");
						break;
					
					case HttpStatusCode.Unauthorized:
						clsStaticFunctions.DisplayAlertDialog(this,"Something isn't right !! Please login again.");
						break;

					case HttpStatusCode.UpgradeRequired: 
						clsStaticFunctions.DisplayAlertDialog(this,"Please update your application to most recent version.");
						break;

					// 404 and any status not listed here end quietly with nothing shown.
					case HttpStatusCode.NotFound: break;
					
				}
			}
			catch(Exception e)
			{
				Xamarin.Insights.Report(e);
				DataLogic.InsertError ("ArchiveSubDetails", "FillList", e.Message + "---" + e.InnerException);
				// Unlike the other handlers in this class, this one also tells the user, so
				// network or JSON failures are visible.
				clsStaticFunctions.DisplayAlertDialog(this,"Sorry!! Something went wrong!! Please try again later.");
			}
		}

        /// <summary>
        /// Adapter for the track rows. Each row has a name, artist, a round cover image, a play
        /// button and an overflow menu button.
        /// </summary>
        public class ArchiveSubDetailsListSource : BaseAdapter<TetherWebAPI_GetArchiveSubDetailsList_Result>
        {            
			private ArchiveSubDetails main;
			List<TetherWebAPI_GetArchiveSubDetailsList_Result> lstArchiveSubDetails;
			
			Dictionary<int,Bitmap> searchDic;

			ImageLoader imageLoader;
			DisplayImageOptions options;
			
			public ArchiveSubDetailsListSource(ArchiveSubDetails main, List<TetherWebAPI_GetArchiveSubDetailsList_Result> ArchiveSubDetailsListItems)
			{
				try
				{
					this.main = main;
					lstArchiveSubDetails = ArchiveSubDetailsListItems;					
					searchDic = new Dictionary<int, Bitmap>();
					
					imageLoader = ImageLoader.Instance;
					// Covers are cached in memory and on disk and drawn with a rounded-corner
					// radius of 180.
					options = new DisplayImageOptions.Builder()
									.CacheInMemory(true)
									.CacheOnDisk(true)
									.Displayer(new UniversalImageLoader.Core.Display.RoundedBitmapDisplayer(180))
									.Build();
				}
				catch(Exception e)
				{
					Xamarin.Insights.Report(e);
					DataLogic.InsertError ("ArchiveSubDetailsListSource", "ArchiveSubDetailsListSource Const.", e.Message + "---" + e.InnerException);
				}
				
			}
			public override TetherWebAPI_GetArchiveSubDetailsList_Result this[int position] 
			{
				get 
				{
					return lstArchiveSubDetails [position];
				}
			}
			public override int Count 
			{
				get 
				{
					return lstArchiveSubDetails.Count;
				}
				
			}
			public TetherWebAPI_GetArchiveSubDetailsList_Result GetItemAtPosition (int position)
			{
				return lstArchiveSubDetails [position];
			}
			/// <summary>
			/// The row position doubles as the item ID.
			/// </summary>
			public override long GetItemId (int position)
			{
				return position;
			}	
			
			/// <summary>
			/// Reuses convertView when given, so every per-row value and listener is set again on
			/// each call.
			/// </summary>
			public override View GetView (int position, View convertView, ViewGroup parent)
			{
				try
				{
					View view = convertView;				
					
					if (convertView == null) {
						view = (LayoutInflater.From (main)).Inflate (Resource.Layout.PlayListGridItem, null, false);
					}
					
					TetherWebAPI_GetArchiveSubDetailsList_Result item = lstArchiveSubDetails [position];
					
					ImageButton btnMenu = view.FindViewById<ImageButton>(Resource.Id.btnMoreOptions_);
					// A new listener is attached on each bind because a recycled view must point
					// at its current item, not the one it showed before.
					btnMenu.SetOnClickListener(new MenuOnClickListener(this,item));
					
					TextView txtResultName = view.FindViewById<TextView>(Resource.Id.txtPlaylistItemName);
					txtResultName.Text = item.SongName;
					
					TextView txtResultArtist = view.FindViewById<TextView>(Resource.Id.txtPlaylistItemArtist);
					txtResultArtist.Text = item.ArtistName;
					
					ImageButton btnResultMenu = view.FindViewById<ImageButton>(Resource.Id.btnPlayListItemPlay);
					
					//Fill Image
					ImageView imgPlayListItemCover = view.FindViewById<ImageView>(Resource.Id.imgPlayListItemCover);
					// The second callback puts the default drawable into the cover view; the other
					// callbacks and the progress listener are empty.
					imageLoader.DisplayImage(item.ArtWork, imgPlayListItemCover, options, new UniversalImageLoader.Core.Listener.ImageLoadingListener(
					                                                                              (imageUri, view1, loadedImage) => {
					},
					                                                                              (imageUri, view2) => {
						imgPlayListItemCover.SetImageResource(Resource.Drawable.Default);
					}
					                                                                              ,  
					                                                                              (imageUri, view2, failReason) =>
					{
					},
					                                                                              (imageUri, view3) => {
					}), new UniversalImageLoader.Core.Listener.ImageLoadingProgressListener(
					                                                                           (imageUri, view4, current, total) => {
					}));
					
					btnMenu.Tag = position;
					view.Tag = position;
					// The row and its play button share a listener, so both open Player at this
					// position.
					view.SetOnClickListener(new CellOnClickListener(position,main));
					btnResultMenu.Tag = position;
					btnResultMenu.SetOnClickListener(new CellOnClickListener(position,main));
					
					return view;
				}
				catch(Exception e)
				{
					Xamarin.Insights.Report(e);
					DataLogic.InsertError ("ArchiveSubDetailsListSource", "GetView", e.Message + "---" + e.InnerException);
					return null;
				}
			}
			
			/// <summary>
			/// Opens the Player activity at a fixed row index captured when the row was bound.
			/// </summary>
			private class CellOnClickListener : Java.Lang.Object, View.IOnClickListener 
			{
				private int iCurrentIndex;
				ArchiveSubDetails main;
				
				public CellOnClickListener(int iCurrentIndex,ArchiveSubDetails main)
				{
					this.iCurrentIndex = iCurrentIndex;
					this.main = main;
				}
				
				public void OnClick (View v)
				{
					try
					{
						// Only the source type "ArchiveSubDetails" and the index travel in the
						// intent; the track list itself is not put in the extras.
						Intent i = new Intent(main, typeof(Player));
						i.PutExtra("Type","ArchiveSubDetails");
						i.PutExtra("CurrentIndex",iCurrentIndex);

						main.StartActivity(i);
					}
					catch(Exception e)
					{
						Xamarin.Insights.Report(e);
						DataLogic.InsertError ("ArchiveSubDetailsListSource--CellOnClickListener", "OnClick", e.Message + "---" + e.InnerException);
					}
				}		
				
			}
			/// <summary>
			/// Inflates the AlbumTracksMenu into the popup and handles its two entries: add to
			/// playlist, or share the YouTube link.
			/// </summary>
			private void HandelPopupMenu(TetherWebAPI_GetArchiveSubDetailsList_Result item,PopupMenu popup)
			{
				try
				{
					popup.MenuInflater.Inflate (Resource.Menu.AlbumTracksMenu, popup.Menu);
					popup.MenuItemClick += (s1, arg1) => {
						
						if (arg1.Item.ItemId == Resource.Id.menu_addplaylist) 
						{
							popup.Dismiss();
							// Builds the picker for this track before showing it;
							// dialogChoosePlayList is null or belongs to a different track until
							// this call.
							main.InitPlaylistsDialog(item);
							main.dialogChoosePlayList.Show();

						} 
						else if (arg1.Item.ItemId == Resource.Id.menu_from_youtube) 
						{
							popup.Dismiss();
							CreateShareSongIntent(item);
						}
					};
					
					popup.Show ();
				}
				catch(Exception e)
				{
					Xamarin.Insights.Report(e);
					DataLogic.InsertError ("ArchiveSubDetailsListSource", "HandelPopupMenu", e.Message + "---" + e.InnerException);
				}
			}
			
			/// <summary>
			/// Opens the system share chooser with the song name as subject and the YouTube watch
			/// link as plain text.
			/// </summary>
			private void CreateShareSongIntent(TetherWebAPI_GetArchiveSubDetailsList_Result item)
			{
				try
				{
					var _shareIntent = new Intent (Intent.ActionSend);
					_shareIntent.SetType ("text/plain");
					// ClearWhenTaskReset removes the chosen share activity from this task when the
					// task is reset from the launcher.
					_shareIntent.AddFlags (ActivityFlags.ClearWhenTaskReset);
					_shareIntent.PutExtra (Intent.ExtraSubject, item.SongName);		
					_shareIntent.PutExtra (Intent.ExtraText, item.YouTubeWatchLink);
						
					
					main.StartActivity (Intent.CreateChooser (_shareIntent, "Share via"));
	
				}
				catch(Exception e)
				{
					Xamarin.Insights.Report(e);
					DataLogic.InsertError ("ArchiveSubDetailsListSource", "CreateShareFileIntent", e.Message + "---" + e.InnerException);
				}
			}	
			/// <summary>
			/// Opens the row's popup menu for one item, anchored to the tapped button.
			/// </summary>
			private class MenuOnClickListener : Java.Lang.Object, View.IOnClickListener 
			{
				private ArchiveSubDetailsListSource main;
				private TetherWebAPI_GetArchiveSubDetailsList_Result item;
				
				public MenuOnClickListener(ArchiveSubDetailsListSource main, TetherWebAPI_GetArchiveSubDetailsList_Result item)
				{
					this.main = main;
					this.item = item;
				}
				
				public void OnClick (View v)
				{					
					try
					{
						// The cast assumes the listener is only attached to an ImageButton, as
						// GetView does for btnMoreOptions_.
						PopupMenu popup = new PopupMenu(main.main, (ImageButton)v);											
						main.HandelPopupMenu(item,popup);

					}
					catch(Exception e)
					{
						Xamarin.Insights.Report(e);
						DataLogic.InsertError ("ArchiveSubDetailsListSource--MenuOnClickListener", "OnClick", e.Message + "---" + e.InnerException);
					}
				}
					
			}
		}
		
		
		/// <summary>
		/// User-created playlists, filled by InitPlaylistsDialog. vwOnClick indexes into this list,
		/// not the adapter's own copy.
		/// </summary>
		List<me.lanrovia.tether.DB.Tables.PlayLists> lstPlayLists;

		/// <summary>
		/// Lists user-created playlists inside the picker dialog. Tapping a row adds youtubeitem to
		/// that playlist.
		/// </summary>
		public class PlayListsSource : BaseAdapter<me.lanrovia.tether.DB.Tables.PlayLists> 
		{
			private ArchiveSubDetails main;
			List<me.lanrovia.tether.DB.Tables.PlayLists> lstPlayLists;
			TetherWebAPI_GetArchiveSubDetailsList_Result youtubeitem;
			
			public PlayListsSource(ArchiveSubDetails main, TetherWebAPI_GetArchiveSubDetailsList_Result youtubeitem)
			{
				try
				{
					this.main = main;
					this.youtubeitem = youtubeitem;
					
					// A separate query from the activity's lstPlayLists; positions agree only
					// while both reflect the same database state.
					lstPlayLists = clsStaticFunctions.db._PlayListDB.SelectPlayListsUserCreated();
				}
				catch(Exception e)
				{
					Xamarin.Insights.Report(e);
					DataLogic.InsertError ("ArchiveSubDetailsListSource--PlayListsSource", "PlayListsSource Const.", e.Message + "---" + e.InnerException);
				}
			}
			public override int Count 
			{
				get 
				{
					return lstPlayLists.Count;
				}
			}
			public override me.lanrovia.tether.DB.Tables.PlayLists this[int position] 
			{
				get 
				{
					return lstPlayLists [position];
				}
			}
			public override long GetItemId (int position)
			{
				return position;
			}					
			public override View GetView (int position, View convertView, ViewGroup parent) 
			{
				try
				{
					View view = convertView;				
						
					if (convertView == null) {
						view = (LayoutInflater.From (main)).Inflate (Resource.Layout.PlaylistDialogItem, null, false);
					}
					
					me.lanrovia.tether.DB.Tables.PlayLists item = lstPlayLists [position];
					
					TextView txtResultName = view.FindViewById<TextView>(Resource.Id.txtItemName);
					txtResultName.Text = item.UserPlaylist_Name;
					
					// vwOnClick reads this tag back to find which playlist was chosen.
					view.Tag = position;					
					
					view.SetOnClickListener(new vwOnClick(main,youtubeitem));
					return view;
				}
				catch(Exception e)
				{
					Xamarin.Insights.Report(e);
					DataLogic.InsertError ("ArchiveSubDetailsListSource--PlayListsSource", "GetView", e.Message + "---" + e.InnerException);
					return null;
				}
			}
			
			public class vwOnClick : Java.Lang.Object, View.IOnClickListener 
			{
				ArchiveSubDetails main;
				TetherWebAPI_GetArchiveSubDetailsList_Result item;
				
				public vwOnClick(ArchiveSubDetails main, TetherWebAPI_GetArchiveSubDetailsList_Result item)
				{
					this.main = main;
					this.item = item;
				}
				
				public void OnClick (View v)
				{
					try
					{						
						// The tag set in GetView is an int row position, parsed back from its
						// string form.
						int tag =  int.Parse(v.Tag.ToString());
						me.lanrovia.tether.DB.Tables.PlayLists selecteditem = main.lstPlayLists[tag];
						
						// Passes the playlist's local and external IDs, the song name, the watch
						// link and the artwork; the other arguments are fixed empty strings and
						// false.
						clsStaticFunctions.db._PlayListDB.InsertPlayListItem(selecteditem.UserPlaylistLocalID,
																				selecteditem.UserPlaylistExternalID,
																				item.SongName,
																				"",
																				item.YouTubeWatchLink,
																				"",
																				"",
																				false,
																				item.ArtWork);
						// The dialog is closed before the confirmation alert, so only the alert
						// stays on screen.
						main.dialogChoosePlayList.Dismiss();
						
						clsStaticFunctions.DisplayAlertDialog(main,"Added to playlist: " + selecteditem.UserPlaylist_Name);
						
					}
					catch(Exception e)
					{
						Xamarin.Insights.Report(e);
						DataLogic.InsertError ("ArchiveSubDetailsListSource--PlayListItemsGrid", "vwOnClick", e.Message + "---" + e.InnerException);
					}
				}		
				
			}
		}

	}
}
