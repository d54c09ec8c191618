/*
 * Builds a search-results screen: inflates a layout with a list, fills it from the shared
 * `clsStaticFunctions.DozzanSearchResult` list, and wires each row to playback, sharing and adding
 * to a playlist. The `DozzanSearchSource` adapter binds each result to a row. Tapping a row or its
 * play button opens the `Player` activity with the row index. The row menu either shares the track
 * as text or calls `InitPlaylistsDialog`, then shows the dialog that method builds. In that
 * dialog, the `PlayListsSource` rows add the chosen track to a user playlist through
 * `clsStaticFunctions.db`. Every method catches its own exceptions, reports them to Xamarin
 * Insights and logs them through `DataLogic.InsertError`.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using me.lanrovia.tether.DB.Tables;
using MetadataIntegrity;
using System.Collections.Generic;
using Android.Widget;
using Android.App;
using Newtonsoft.Json;
using UniversalImageLoader.Core;
using UniversalImageLoader.Core.Display;
using UniversalImageLoader.Core.Listener;
using UniversalImageLoader.Core.Assist;
using Tether;

namespace me.lanrovia.tether.Home
{
	class vwDozzanSearch : View
	{
		Context context;
		public View view;
		public ListView lstDozzanSearch;
		public Dialog dialogChoosePlayList;
		List<PlayLists> lstPlayLists;

		/// <summary>
		/// Used when the runtime wraps an existing Java object; `init` still runs here, but the
		/// `context` field is never assigned, so the adapter built in `init` receives a null
		/// context.
		/// </summary>
		protected vwDozzanSearch (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
			init();
		}

		public vwDozzanSearch(Context context) : this (context, null)
		{
			this.context = context;
		}

		public vwDozzanSearch(Context context, IAttributeSet attrs) : this (context, attrs, 0)
		{
			this.context = context;
		}

		/// <summary>
		/// The one- and two-argument constructors chain into this one, so `init` runs exactly once
		/// for them, after `context` is set here.
		/// </summary>
		public vwDozzanSearch(Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
		{
			this.context = context;
			init();
		}
			
		/// <summary>
		/// The inflated layout is not added as a child of this `View`; callers reach it through the
		/// public `view` field.
		/// </summary>
		private void init()
		{
			try {
				view = LayoutInflater.From (clsStaticFunctions.sliding.ApplicationContext).Inflate (Resource.Layout.empty_Dozzan_search_playlist_list_item, null, false);
				lstDozzanSearch = (ListView)view.FindViewById (Resource.Id.lstDozzanSearch);

				// With no shared results the list keeps no adapter and shows nothing.
				if (clsStaticFunctions.DozzanSearchResult != null) {
					lstDozzanSearch.Adapter = new DozzanSearchSource (this, context, clsStaticFunctions.DozzanSearchResult);
				}
			} catch (Exception ex) {
				Xamarin.Insights.Report (ex);
				DataLogic.InsertError ("vwOnRadioSearch", "init", ex.Message + "---" + ex.InnerException);
			}
		}
				
		/// <summary>
		/// Rebuilds the playlist chooser for one result each time it is called. The `lstPlayLists`
		/// field filled here is the list that `vwOnClick` indexes, so this method must run before
		/// that dialog's rows are clicked.
		/// </summary>
		public void InitPlaylistsDialog (DozzanSearchResult item)
		{
			try {
				this.lstPlayLists = clsStaticFunctions.db._PlayListDB.SelectPlayListsUserCreated ();
				LayoutInflater inflater = (LayoutInflater)clsStaticFunctions.sliding.GetSystemService (Context.LayoutInflaterService);
				View layout = inflater.Inflate (Resource.Layout.add_to_playlist_popup, null);
				ListView lstPlayLists = (ListView)layout.FindViewById (Resource.Id.lstPlayLists);
				lstPlayLists.Adapter = new PlayListsSource (this, item);
				dialogChoosePlayList = new Dialog (clsStaticFunctions.sliding, Resource.Style.my_style_dialog_fragment);
				dialogChoosePlayList.SetContentView (layout);
				dialogChoosePlayList.SetCanceledOnTouchOutside (true);
				// -2 is the Android WRAP_CONTENT size, so the dialog height fits its list.
				dialogChoosePlayList.Window.Attributes.Height = -2;
			} catch (Exception e) {
				Xamarin.Insights.Report (e);
				DataLogic.InsertError ("ItemsSource", "ShowPlaylistsDialog", e.Message + "---" + e.InnerException);
			}
		}

		/// <summary>
		/// Adapter over a caller-supplied result list; the list reference is kept as given, so the
		/// caller's later changes show up after `setGridData`.
		/// </summary>
		public class DozzanSearchSource : BaseAdapter<DozzanSearchResult>
		{
			Context _context;
			vwDozzanSearch main;
			List<DozzanSearchResult> lstDozzanSearch = new List<DozzanSearchResult>();
			Dictionary<int, Bitmap> searchDic;
			UniversalImageLoader.Core.ImageLoader imageLoader;
			DisplayImageOptions options;


			public DozzanSearchSource (vwDozzanSearch main, Context context, List<DozzanSearchResult> SearchItems)
			{
				try {
					this.main = main;
					_context = context;
					lstDozzanSearch = SearchItems;
					searchDic = new Dictionary<int, Bitmap>();

					imageLoader = UniversalImageLoader.Core.ImageLoader.Instance;
					// Images are cached in memory and on disk and drawn with corners rounded by a
					// 20-pixel radius.
					options = new DisplayImageOptions.Builder ().CacheInMemory (true).CacheOnDisk (true).Displayer (new RoundedBitmapDisplayer (20)).Build ();

				} catch (Exception e) {
					Xamarin.Insights.Report (e);
					DataLogic.InsertError ("SoundCloudSearchSource", "SoundCloudSearchSource Const.", e.Message + "---" + e.InnerException);
				}
			}

			public override DozzanSearchResult this[int position] {
				get { return lstDozzanSearch[position]; }
			}

			public override int Count {
				get { return lstDozzanSearch.Count; }
			}

			public DozzanSearchResult GetItemAtPosition (int position)
			{
				return lstDozzanSearch [position];
			}

			public override long GetItemId (int position)
			{
				return position;
			}

			/// <summary>
			/// Only asks the list to redraw from the current contents of `lstDozzanSearch`.
			/// </summary>
			public void setGridData ()
			{
				try {
					NotifyDataSetChanged ();
				} catch (Exception e) {
					Xamarin.Insights.Report (e);
					DataLogic.InsertError ("SoundCloudSearchSource", "setGridData", e.Message + "---" + e.InnerException);
				}
			}

			/// <summary>
			/// Reuses `convertView` when the list recycles a row, so every field and listener is
			/// reset on each call. Otherwise a recycled row would keep the previous item's text or
			/// handlers.
			/// </summary>
			public override View GetView (int position, View convertView, ViewGroup parent)
			{
				try {
					View view = convertView;

					if (convertView == null) {
						view = LayoutInflater.From (_context).Inflate (Resource.Layout.empty_soundcloud_search_list_item, null, false);
					}

					DozzanSearchResult item = lstDozzanSearch [position];

					ImageButton btnMenu = view.FindViewById<ImageButton> (Resource.Id.btnMenu);
					// `SetOnClickListener` replaces any earlier listener, so each recycled row
					// gets exactly one menu handler bound to its current item.
					btnMenu.SetOnClickListener (new MenuOnClickListener (this, item));

					TextView txtSongName = view.FindViewById<TextView> (Resource.Id.txtSongName);
					txtSongName.Text = item.track_name_ar;

					TextView txtSongDesc = view.FindViewById<TextView> (Resource.Id.txtSongDesc);
					// Clears the subtitle for a null performer; otherwise a recycled row would
					// keep the previous row's performer.
					if (item.performer_name_ar != null)
						txtSongDesc.Text = item.performer_name_ar;
					else
						txtSongDesc.Text = "";

					ImageView imgPlayListItemCover = view.FindViewById<ImageView> (Resource.Id.imgPlayListItemCover);
					ImageButton btnPlayListItem = view.FindViewById<ImageButton> (Resource.Id.btnPlayListItem);

					// Of the listener callbacks, only one has a body: it puts the launcher
					// drawable on the cover view. The others, including the progress listener, are
					// empty.
					imageLoader.DisplayImage (item.cover, imgPlayListItemCover, options, new ImageLoadingListener (
						(string imageUri, View _view, Bitmap loadedImage) => {
						}, 
						(string imageUri, View _view) => {
							imgPlayListItemCover.SetImageResource (Resource.Drawable.ic_launcher_tether);
						}, 
						(string imageUri, View _view, FailReason failReason) => {
						}, 
						(string imageUri, View _view) => {
						}), new ImageLoadingProgressListener ((string imageUri, View _view, int current, int total) => {
						}));

					btnMenu.Tag = position;
					view.Tag = position;
					// The row and its play button get separate listener instances, both carrying
					// the same position.
					view.SetOnClickListener (new CellOnClickListener (position));

					btnPlayListItem.Tag = position;
					btnPlayListItem.SetOnClickListener (new CellOnClickListener (position));

					return view;
				} catch (Exception e) {
					Xamarin.Insights.Report (e);
					DataLogic.InsertError ("SoundCloudSearchSource", "GetView", e.Message + "---" + e.InnerException);
					// On any failure the row is returned as null.
					return null;
				}
					
			}

			class CellOnClickListener : Java.Lang.Object, View.IOnClickListener
			{
				int iCurrentIndex;

				public CellOnClickListener (int iCurrentIndex)
				{
					this.iCurrentIndex = iCurrentIndex;
				}

				public void OnClick (View v)
				{
					Intent i;
					try {
						// The player receives only the row index and the "SearchOnRadio" type, not
						// the item itself.
						i = new Intent (clsStaticFunctions.sliding, typeof(Player));
						i.PutExtra ("Type", "SearchOnRadio");
						i.PutExtra ("CurrentIndex", iCurrentIndex);
						clsStaticFunctions.sliding.StartActivity (i);
					} catch (Exception e) {
						Xamarin.Insights.Report (e);
						DataLogic.InsertError ("CellOnClickListener", "OnClick", e.Message + "---" + e.InnerException);
					}
				}
			}

			/// <summary>
			/// Holds the adapter and the item bound when the row was drawn, so the menu acts on
			/// that item.
			/// </summary>
			class MenuOnClickListener : Java.Lang.Object, View.IOnClickListener
			{
				DozzanSearchSource main;
				DozzanSearchResult item;

				public MenuOnClickListener (DozzanSearchSource main, DozzanSearchResult item)
				{
					this.main = main;
					this.item = item;
				}

				public void OnClick (View v)
				{
					try {
						PopupMenu popup = new PopupMenu(clsStaticFunctions.sliding, (ImageButton)v);
						main.HandelPopupMenu(item, popup);
					} catch (Exception e) {
						Xamarin.Insights.Report (e);
						DataLogic.InsertError ("MenuOnClickListener", "OnClick", e.Message + "---" + e.InnerException);
					}
				}
			}

			/// <summary>
			/// Inflates the add/share menu and attaches a handler that switches on the chosen
			/// item's id.
			/// </summary>
			void HandelPopupMenu (DozzanSearchResult item, PopupMenu popup)
			{
				try {	
					popup.MenuInflater.Inflate (Resource.Layout.add_to_playlist, popup.Menu);
					popup.MenuItemClick += delegate(object s1, PopupMenu.MenuItemClickEventArgs arg1) {
						if (arg1.Item.ItemId == Resource.Id.add_to_playlist) {
							// The popup is closed before the playlist dialog is rebuilt and shown.
							// `InitPlaylistsDialog` must come first, because it creates the
							// `dialogChoosePlayList` that is then shown.
							popup.Dismiss();
							main.InitPlaylistsDialog(item);
							main.dialogChoosePlayList.Show();
						} 
						else if (arg1.Item.ItemId == Resource.Id.share) 
						{
							popup.Dismiss();
							CreateShareSongIntent(item);
						}
					};
					popup.Show();
				} catch (Exception e) {
					Xamarin.Insights.Report (e);
					DataLogic.InsertError ("SoundCloudSearchSource", "HandelPopupMenu", e.Message + "---" + e.InnerException);
				}
			}

			/// <summary>
			/// Sends the track as plain text through the system chooser titled "Share via".
			/// </summary>
			void CreateShareSongIntent (DozzanSearchResult item)
			{
				try {
					Intent intent = new Intent (Intent.ActionSend);
					intent.SetType ("text/plain");
					intent.AddFlags (ActivityFlags.ClearWhenTaskReset);
					intent.PutExtra (Intent.ExtraSubject, item.track_name_ar);
					// A null performer concatenates as empty, so for track "X" the text becomes "X
					// - ".
					intent.PutExtra (Intent.ExtraText, item.track_name_ar + " - " + item.performer_name_ar);
					clsStaticFunctions.sliding.StartActivity (Intent.CreateChooser (intent, "Share via"));
				} catch (Exception e) {
					Xamarin.Insights.Report (e);
					DataLogic.InsertError ("ItemsSource", "CreateShareFileIntent", e.Message + "---" + e.InnerException);
				}
			}
		}

		/// <summary>
		/// Adapter for the playlist chooser, bound to the one search result that will be added.
		/// </summary>
		public class PlayListsSource : BaseAdapter<PlayLists>
		{
			vwDozzanSearch main;
			List<PlayLists> lstPlayLists;
			DozzanSearchResult soundclouditem;
			public PlayListsSource (vwDozzanSearch main, DozzanSearchResult soundclouditem)
			{
				try {
					this.main = main;
					this.soundclouditem = soundclouditem;
					// Loads its own copy of the user-created playlists with the same query
					// `InitPlaylistsDialog` uses. Row positions here are matched by index to
					// `main.lstPlayLists`.
					lstPlayLists = clsStaticFunctions.db._PlayListDB.SelectPlayListsUserCreated ();
				} catch (Exception e) {
					Xamarin.Insights.Report (e);
					DataLogic.InsertError ("PlayListsSource", "PlayListsSource Const.", e.Message + "---" + e.InnerException);
				}
			}

			public override int Count {
				get { return lstPlayLists.Count; }
			}

			public override PlayLists this[int position] {
				get { return lstPlayLists [position]; }
			}

			public override long GetItemId (int position)
			{
				return position;
			}

			public override View GetView (int position, View convertView, ViewGroup parent)
			{
				try {
					View view = convertView;

					if (view == null) {
						view = LayoutInflater.From (clsStaticFunctions.sliding).Inflate (Resource.Layout.add_playlist_list_item, null, false);
					}
					PlayLists _item = lstPlayLists [position];

					TextView txtPlayListName = view.FindViewById<TextView> (Resource.Id.txtPlayListName);
					txtPlayListName.Text = _item.UserPlaylist_Name;

					view.Tag = position;
					// Each row gets a listener holding the view and the result; the row's index
					// travels in `Tag`.
					view.SetOnClickListener (new vwOnClick (main, soundclouditem));

					return view;
				} catch (Exception e) {
					Xamarin.Insights.Report (e);
					DataLogic.InsertError ("PlayListsSource", "GetView", e.Message + "---" + e.InnerException);
					return null;
				}
			}

			public class vwOnClick : Java.Lang.Object, View.IOnClickListener
			{
				vwDozzanSearch main;
				DozzanSearchResult item;

				public vwOnClick (vwDozzanSearch main, DozzanSearchResult item)
				{
					this.main = main;
					this.item = item;
				}

				public void OnClick (View v)
				{
					try {
						// The boxed position is read back from `Tag`: a row tagged 2 parses to 2
						// and selects `main.lstPlayLists[2]`.
						int iItemID = int.Parse (v.Tag.ToString ());
						PlayLists p = main.lstPlayLists [iItemID];

						// Stores the playlist's local and external ids with the track name and
						// cover; the other arguments are passed as fixed empty strings and
						// `false`.
						clsStaticFunctions.db._PlayListDB.InsertPlayListItem (p.UserPlaylistLocalID, p.UserPlaylistExternalID, item.track_name_ar, "", "", "", "", false, item.cover);
						// The chooser is closed before the confirmation alert is shown.
						main.dialogChoosePlayList.Dismiss ();
						clsStaticFunctions.DisplayAlertDialog (clsStaticFunctions.sliding, "Added to playlist: " + p.UserPlaylist_Name);
					} catch (Exception e) {
						Xamarin.Insights.Report (e);
						DataLogic.InsertError ("PlayListItemsGrid", "lstPlayLists_ItemClick", e.Message + "---" + e.InnerException);
					}
				}
			}

		}
	}
}
