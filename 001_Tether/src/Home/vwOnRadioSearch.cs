/*
 * A custom view that inflates a list layout and binds it to the shared radio search results,
 * drawing each result as a row with cover image, title and artist. Tapping a row, or its add
 * button, opens the Player activity with that row's index. The menu button opens a popup that
 * offers add-to-playlist or share. Add-to-playlist builds a dialog of user-created playlists, and
 * picking one inserts the track into the database, closes the dialog and shows a confirmation. The
 * nested adapters reach back to the outer view for that dialog and its playlist list, and
 * exceptions are reported and logged instead of rethrown.
 */
namespace me.lanrovia.tether.Home
{
	using System;
	using Android.Views;
	using Android.Widget;
	using Android.App;
	using Android.OS;
	using Android.Util;
	using Android.Content;
	using Android.Graphics;
	using Android.Runtime;
	using System.Collections.Generic;
	using MetadataIntegrity;
	using System.Net.Http;
	using Android.Content.Res;
	using UniversalImageLoader.Core;
	using UniversalImageLoader.Core.Display;
	using UniversalImageLoader.Core.Listener;
	using UniversalImageLoader.Core.Assist;
	using me.lanrovia.tether.DB.Tables;

	internal class vwOnRadioSearch : View
	{
		/// <summary>
		/// Activation constructor used when the runtime wraps an existing Java peer; it runs init
		/// directly without going through the context-taking constructors.
		/// </summary>
		protected vwOnRadioSearch(IntPtr javaReference, JniHandleOwnership transfer) 	: base(javaReference, transfer)
		{
			init ();
		}
		Context context;

		/// <summary>
		/// Chains to the three-argument constructor, which already assigns the context and runs
		/// init, so the assignment here only repeats it.
		/// </summary>
		public vwOnRadioSearch(Context context) : this(context, null)
		{
			this.context = context;
		}

		public vwOnRadioSearch (Context context, IAttributeSet attrs) : this (context, attrs, 0)
		{
			this.context = context;
		}

		/// <summary>
		/// The context is stored before init because the adapter built in init captures it at
		/// construction.
		/// </summary>
		public vwOnRadioSearch (Context context, IAttributeSet attrs, int defStyle)
			: base (context, attrs, defStyle)
		{
			this.context = context;
			init ();
		}

		private void init ()
		{
			try {
				// The layout is inflated without a parent and kept in the public view field; this
				// View does not add it as a child, so the caller must place it.
				view = LayoutInflater.From (clsStaticFunctions.sliding.ApplicationContext).Inflate(Resource.Layout.OnRadio, null, false);

				lstSoundCloudSearch = view.FindViewById<ListView>(Resource.Id.lstSoundCloudSearch);
				// The adapter is given the shared static result list itself, so later changes to
				// that list appear once setGridData raises a change notification.
				lstSoundCloudSearch.Adapter = new OnRadioSearchSource (this, context, clsStaticFunctions.OnRadioSearchResult);
			} catch (Exception ex) {
				Xamarin.Insights.Report (ex);
				// The log entry joins the exception message and inner exception with "---" so both
				// fit in one text field.
				DataLogic.InsertError ("vwOnRadioSearch", "init", ex.Message + "---" + ex.InnerException);
			}
		}



		public Android.Views.View view;
		public ListView lstSoundCloudSearch;


		public class OnRadioSearchSource : BaseAdapter<OnRadioSearchResult>
		{
			private Context _context;
			List<OnRadioSearchResult> lstOnRadioSearch = new List<OnRadioSearchResult> ();
			private vwOnRadioSearch main;
			Dictionary<int, Android.Graphics.Bitmap> searchDic;
			public OnRadioSearchSource(vwOnRadioSearch main, Context context, List<OnRadioSearchResult> SearchItems)
			{
				try {
					this.main = main;
					this._context = context;
					// Replaces the initial empty list with the caller's reference; indexer, Count
					// and GetView all read from it.
					lstOnRadioSearch = SearchItems;
					searchDic = new Dictionary<int, Bitmap> ();

					imageLoader = ImageLoader.Instance;
					// Images are cached in memory and on disk and drawn with corners rounded by a
					// radius of 20.
					options = new DisplayImageOptions.Builder ()
					.CacheInMemory (true)
					.CacheOnDisk (true)
					.Displayer (new RoundedBitmapDisplayer (20))
					.Build ();
				} catch (Exception ex) {
					Xamarin.Insights.Report (ex);
					DataLogic.InsertError ("SoundCloudSearchSource", "SoundCloudSearchSource Const.", ex.Message + "---" + ex.InnerException);
				}
			}


			public override OnRadioSearchResult this[int position] {
				get { return (lstOnRadioSearch[position]); }
			}

			public override int Count {
				get { return (lstOnRadioSearch.Count); }
			}
			/// <summary>
			/// Same lookup as the indexer, for callers holding the concrete adapter type.
			/// </summary>
			public OnRadioSearchResult GetItemAtPosition(int position)
			{
				return (lstOnRadioSearch[position]);
			}

			/// <summary>
			/// The id is just the position, so ids shift whenever the list is reordered.
			/// </summary>
			public override long GetItemId (int position)
			{
				return position;
			}

			/// <summary>
			/// Notifies the ListView so it calls Count and GetView again after the shared list
			/// changes.
			/// </summary>
			public void setGridData() {
				try {
					NotifyDataSetChanged();
				} catch (Exception ex) {
					Xamarin.Insights.Report (ex);
					DataLogic.InsertError ("SoundCloudSearchSource", "setGridData", ex.Message + "---" + ex.InnerException);
				}
			}

			public override View GetView (int position, View convertView, ViewGroup parent)
			{
				View v = convertView;
				try 
				{
					// A recycled row is reused as is; only a missing row is inflated, so every
					// field below must be reset on each bind.
					if (v == null) 
					{
						v = LayoutInflater.From (_context).Inflate (Resource.Layout.lst_SearchItem, null,false);
					}
					OnRadioSearchResult item = lstOnRadioSearch [position];
					ImageButton imgBtnMenuSoundCloud = v.FindViewById<ImageButton> (Resource.Id.imgBtnMenuSoundCloud);
					// A new listener is attached on each bind so the menu acts on the item
					// currently shown, not on the one the recycled row held before.
					imgBtnMenuSoundCloud.SetOnClickListener (new MenuOnClickListener(this,item));
					TextView txtSearchName=v.FindViewById<TextView> (Resource.Id.txtSearchName);
					txtSearchName.Text = item.Name;
					TextView txtSearchArtistName=v.FindViewById<TextView> (Resource.Id.txtSearchArtistName);
					// A null artist is shown as empty text so a recycled row never keeps the
					// previous row's artist.
					if(item.ArtistName != null)
					{
						txtSearchArtistName.Text=item.ArtistName;
					}
					else
					{
						txtSearchArtistName.Text="";
					}
					ImageView imgPlayListItemCover = v.FindViewById<ImageView> (Resource.Id.imgPlayListItemCover);
					ImageButton imgBtnSoundCloudAddPlaylist = v.FindViewById<ImageButton> (Resource.Id.imgBtnSoundCloudAddPlaylist);
					// Loads the cover asynchronously; the second callback, taking only the URI and
					// view, sets the default_menu drawable, and the other callbacks do nothing.
					imageLoader.DisplayImage(item.Image, imgPlayListItemCover, options, new ImageLoadingListener(
						(imageUri, view, loadedImage) => 
						{
						},
						(imageUri, view) => 
						{
							imgPlayListItemCover.SetImageResource(Resource.Drawable.default_menu);                            
						},
						(imageUri, view, failReason) =>
						{
						},
						(imageUri, view) => 
						{
						}
					), new ImageLoadingProgressListener(
						(imageUri, view, current, total) => 
						{
						}
					));
					// Each tag stores the row position as a Java Integer.
					imgBtnMenuSoundCloud.Tag = new Java.Lang.Integer(position);
					v.Tag = new Java.Lang.Integer(position);
					// The row and the add-playlist button both get a CellOnClickListener, so both
					// open the Player at this index rather than the playlist dialog.
					v.SetOnClickListener(new CellOnClickListener(position));
					imgBtnSoundCloudAddPlaylist.Tag = new Java.Lang.Integer(position);
					imgBtnSoundCloudAddPlaylist.SetOnClickListener(new CellOnClickListener(position));
					return v;
				}
				catch (Exception ex){
					Xamarin.Insights.Report (ex);
					DataLogic.InsertError ("SoundCloudSearchSource", "GetView", ex.Message + "---" + ex.InnerException);
					// On failure null is returned to the ListView in place of a row.
					return null;
				}
			}

			/// <summary>
			/// Inflates the popup menu and dispatches on the chosen item id; ids other than
			/// add-to-playlist and share do nothing.
			/// </summary>
			private void HandelPopupMenu(OnRadioSearchResult item, PopupMenu popup)
			{
				try {
					popup.MenuInflater.Inflate(Resource.Menu.soundupcloud_more, popup.Menu);
					popup.MenuItemClick += (s1, arg1) => {
						if(arg1.Item.ItemId == Resource.Id.SoundCloudaddtoplaylist) 
						{ 
							popup.Dismiss ();
							// InitPlaylistsDialog must run first because it creates the
							// dialogChoosePlayList instance shown on the next line.
							main.InitPlaylistsDialog(item);
							main.dialogChoosePlayList.Show();
						}
						if (arg1.Item.ItemId == Resource.Id.SoundCloudshare) { 
							popup.Dismiss ();
							CreateShareSongIntent(item);
						}
					};
					popup.Show ();
				} catch (Exception ex) {
					Xamarin.Insights.Report (ex);
					DataLogic.InsertError ("SoundCloudSearchSource", "HandelPopupMenu", ex.Message + "---" + ex.InnerException);
				}
			}

			private void CreateShareSongIntent(OnRadioSearchResult item)
			{
				try {
					// Shares plain text with the track name as subject and the track URL as body,
					// through a chooser titled "Share via".
					Intent intent = new Intent (Intent.ActionSend);
					intent.SetType ("text/plain");
					intent.AddFlags(ActivityFlags.ClearWhenTaskReset);
					intent.PutExtra (Intent.ExtraSubject, item.Name);
					intent.PutExtra (Intent.ExtraText, item.TrackURL);
					clsStaticFunctions.sliding.StartActivity (Intent.CreateChooser (intent, "Share via"));
				} catch (Exception ex) {
					Xamarin.Insights.Report (ex);
					DataLogic.InsertError ("ItemsSource", "CreateShareFileIntent", ex.Message + "---" + ex.InnerException);
				}
			}
			private ImageLoader imageLoader;
			private DisplayImageOptions options;

			/// <summary>
			/// Holds the row index fixed at bind time and opens the Player at that index on click.
			/// </summary>
			private class CellOnClickListener : Java.Lang.Object, View.IOnClickListener
			{
				private int iCurrentIndex;
				public CellOnClickListener(int iCurrentIndex)
				{
					this.iCurrentIndex = iCurrentIndex;
				}

				public void OnClick(View v)
				{
					try 
					{
						// The Player gets Type "SearchOnRadio" and CurrentIndex, the position in
						// the shared search result list.
						var intent=new Intent(clsStaticFunctions.sliding, typeof(Player));
						intent.PutExtra("Type","SearchOnRadio");
						intent.PutExtra ("CurrentIndex",iCurrentIndex);
						clsStaticFunctions.sliding.StartActivity(intent);
					}
					catch (Exception ex){
						Xamarin.Insights.Report (ex);
						DataLogic.InsertError ("CellOnClickListener", "OnClick", ex.Message + "---" + ex.InnerException);
					} 
				}
			}

			private class MenuOnClickListener : Java.Lang.Object, View.IOnClickListener
			{
				private OnRadioSearchSource main;
				OnRadioSearchResult item;
				public MenuOnClickListener(OnRadioSearchSource main,OnRadioSearchResult item)
				{
					this.main = main;
					this.item = item;
				}

				public void OnClick(View v)
				{
					try 
					{
						// The popup is anchored to the clicked menu button.
						PopupMenu popup = new PopupMenu (clsStaticFunctions.sliding, (ImageButton)v);
						main.HandelPopupMenu (this.item, popup);

					}
					catch (Exception ex){
						Xamarin.Insights.Report (ex);
						DataLogic.InsertError ("MenuOnClickListener", "OnClick", ex.Message + "---" + ex.InnerException);
					} 
				}
			}


		}

		/// <summary>
		/// Recreated by each InitPlaylistsDialog call, so it always lists the playlists as of the
		/// latest add request.
		/// </summary>
		public Dialog dialogChoosePlayList;
		public void InitPlaylistsDialog(OnRadioSearchResult item) 
		{
			try {
				// vwOnClick indexes this outer list, while PlayListsSource loads its own list with
				// the same query; positions line up only if the playlists don't change between the
				// two calls.
				lstPlayLists = clsStaticFunctions.db._PlayListDB.SelectPlayListsUserCreated ();
				LayoutInflater layoutInflater = (LayoutInflater)clsStaticFunctions.sliding.GetSystemService (Context.LayoutInflaterService);
				View view = layoutInflater.Inflate (Resource.Layout.dlg_PlaylistsPopup, null);
				ListView lstPlayListsView = (ListView)view.FindViewById (Resource.Id.lstPlayLists);
				lstPlayListsView.Adapter = new PlayListsSource (this, item);
				dialogChoosePlayList = new Dialog (clsStaticFunctions.sliding, Resource.Style.DalogTheme);
				dialogChoosePlayList.SetContentView (view);
				dialogChoosePlayList.SetCanceledOnTouchOutside (true);
				// The dialog height wraps its content instead of filling the window.
				dialogChoosePlayList.Window.Attributes.Height = ViewGroup.LayoutParams.WrapContent;
			} catch (Exception ex) {
				Xamarin.Insights.Report (ex);
				DataLogic.InsertError ("ItemsSource", "ShowPlaylistsDialog", ex.Message + "---" + ex.InnerException);
			}
		}


		private List<PlayLists> lstPlayLists;
		public class PlayListsSource : BaseAdapter<PlayLists>
		{
			vwOnRadioSearch main;
			private List<PlayLists> lstPlayLists;
			/// <summary>
			/// The search result to add to whichever playlist the user picks.
			/// </summary>
			OnRadioSearchResult soundclouditem;
			public PlayListsSource(vwOnRadioSearch main, OnRadioSearchResult soundclouditem)
			{
				try {
					this.main = main;
					this.soundclouditem = soundclouditem;
					lstPlayLists = clsStaticFunctions.db._PlayListDB.SelectPlayListsUserCreated ();
				} catch (Exception ex) {
					Xamarin.Insights.Report (ex);
					DataLogic.InsertError ("PlayListsSource", "PlayListsSource Const.", ex.Message + "---" + ex.InnerException);
				}
			}


			public override int Count {
				get {
					return lstPlayLists.Count;
				}
			}

			public override PlayLists this[int position] {
				get {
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
					View v = convertView;
					if (v == null) 
					{
						v = LayoutInflater.From (clsStaticFunctions.sliding).Inflate (Resource.Layout.lst_playlist, null,false);
					}
					var item = lstPlayLists [position];
					TextView txtPlaylist = v.FindViewById<TextView> (Resource.Id.txtPlaylist);
					txtPlaylist.Text = item.UserPlaylist_Name;
					// The position tag is read back by vwOnClick to find the chosen playlist.
					v.Tag = new Java.Lang.Integer(position);
					// The listener carries only the track to add; the playlist is located later
					// from the row's position tag.
					v.SetOnClickListener(new vwOnClick(main,soundclouditem));
					return v;
				}
				catch (Exception ex){
					Xamarin.Insights.Report (ex);
					DataLogic.InsertError ("PlayListsSource", "GetView", ex.Message + "---" + ex.InnerException);
					return null;
				}
			}

			public class vwOnClick : Java.Lang.Object, View.IOnClickListener
			{
				vwOnRadioSearch main;
				OnRadioSearchResult item;
				public vwOnClick(vwOnRadioSearch main, OnRadioSearchResult item)
				{
					this.main = main;
					this.item = item;
				}

				public void OnClick(View v)
				{
					try {
						// The tag holds the position set in GetView, and it is parsed back to an
						// int through its string form.
						int iCurrentIndex=int.Parse( v.Tag.ToString());
						PlayLists pl = main.lstPlayLists[iCurrentIndex];
						// Stores the track under the playlist's local and external ids with its
						// name, URL and image; the other fields are passed as empty strings and
						// false.
						clsStaticFunctions.db._PlayListDB.InsertPlayListItem (pl.UserPlaylistLocalID, pl.UserPlaylistExternalID, item.Name, "", item.TrackURL, "", "", false, item.Image);
						main.dialogChoosePlayList.Dismiss ();
						// A confirmation naming the playlist is shown after the dialog closes.
						clsStaticFunctions.DisplayAlertDialog(clsStaticFunctions.sliding,"Added to playlist: " + pl.UserPlaylist_Name);
					} catch (Exception ex) {
						Xamarin.Insights.Report (ex);
						DataLogic.InsertError ("PlayListItemsGrid", "lstPlayLists_ItemClick", ex.Message + "---" + ex.InnerException);
					}
				}
			}
		}
	}
}
