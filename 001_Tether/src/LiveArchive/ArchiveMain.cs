/*
 * Shows a two-column grid of archive entries fetched from the server and decides per tap whether
 * the user may open one. OnCreate sets up the custom action bar and flyout menu, then calls
 * FillGrid, which blocks on DataLogic's HTTP call, deserializes the JSON list and hands it to
 * ArchiveMainListSource. A tap opens ArchiveSub if the user is subscribed or the entry is flagged
 * ShowForUnsubscribe; otherwise it shows the dialog built by InitUnSubscribeDialog. The adapter
 * builds one round image tile per entry ID, keeps it in a dictionary, and grays out tiles locked
 * for non-subscribers. Most methods catch exceptions, report them to Insights and
 * DataLogic.InsertError, and carry on.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Widget;
using System.Net.Http;
using Newtonsoft.Json;
using System.Net;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Media;
using Android.Provider;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Util;
using Android.Views.Animations;
using Java.Util;
using UniversalImageLoader.Core;
using UniversalImageLoader.Core.Assist;
using UniversalImageLoader.Core.Display;
using Org.Apache.Http;
using Android.Views;
using UniversalImageLoader.Utils;
using UniversalImageLoader.Core.Listener;
using Android.Gms.Ads;
using me.lanrovia.tether.Billing;
using Tether;
using me.lanrovia.tether.FlyoutMenu;
using me.lanrovia.tether.Home;
using Xamarin;

namespace me.lanrovia.tether.LiveArchive
{
	[Activity (Label = "ArchiveMain")]			
	public class ArchiveMain : Activity
	{
		GridView gridArchiveMain;
		/// <summary>
		/// Built once by InitUnSubscribeDialog at the end of OnCreate; item clicks only show it.
		/// </summary>
		Dialog dialogUnSubscripe;
		protected override void OnCreate (Bundle savedInstanceState)
		{			
			base.OnCreate (savedInstanceState);
			try 
			{		
				ActionBar.SetDisplayShowHomeEnabled (false);
				ActionBar.SetDisplayShowTitleEnabled (false);					
				ActionBar.SetCustomView (Resource.Layout.ActionbarMainLayout);
				ActionBar.SetDisplayShowCustomEnabled (true);

				TextView txtActionBarTitleMain = ActionBar.CustomView.FindViewById<TextView> (Resource.Id.txtActionBarTitleMain);
				txtActionBarTitleMain.Text = "Live Archive";
				ImageButton imgActivityBack = ActionBar.CustomView.FindViewById<ImageButton> (Resource.Id.imgActivityBack);
				imgActivityBack.Click += (object sender, EventArgs e) =>
				{
					Finish ();
				};
				ImageButton imgActivityStart = ActionBar.CustomView.FindViewById<ImageButton> (Resource.Id.imgActivityStart);
				imgActivityStart.Click += (object sender, EventArgs e) =>
				{
					Intent homeIntent = new Intent (this.ApplicationContext, typeof(Home.Home));
					// start the new activity 
					StartActivity (homeIntent);
				};

				SetContentView (Resource.Layout.ArchiveMain);
				this.RequestedOrientation = ScreenOrientation.Portrait;
				FlyOutContainer root = FindViewById<FlyOutContainer> (Resource.Id.FlyoutContainer);
				ManageFlyoutMenu menu = new ManageFlyoutMenu (this, root);			
				gridArchiveMain = (GridView)FindViewById (Resource.Id.gridArchiveMain);

				// FillGrid returns only after the server responds; if the request fails or the
				// list is null or empty, the grid is left without an adapter.
				FillGrid ();
				gridArchiveMain.ItemClick += GridArchiveMain_ItemClick;
																				 
				// The banner ad is requested only for non-subscribers.
				if (clsUserMetaData.IsSubscriped == false) 
				{
					AdView mAdView = (AdView)FindViewById (Resource.Id.adView);
					AdRequest adRequest = new AdRequest.Builder ().Build ();			
					mAdView.LoadAd (adRequest);
				}
				else
				{
					//Hide Banner if Subscripted 
					RelativeLayout.LayoutParams lp = new RelativeLayout.LayoutParams (0, 0); 
					// A 0x0 size collapses the bottom layout, keeping it pinned to the parent's
					// bottom, so the banner area takes no space.
					lp.AddRule (LayoutRules.AlignParentBottom);
					LinearLayout layoutBottom = FindViewById<LinearLayout> (Resource.Id.layoutBottom);
					layoutBottom.LayoutParameters = lp;                               
				}                       

				// Dialog texts are chosen from the subscription status at this moment and are not
				// refreshed later.
				InitUnSubscribeDialog ();
			}		                      
			catch (Exception ex)
			{
				Insights.Report (ex);
				DataLogic.InsertError ("ArchiveMain","OnCreate",ex.Message+"---"+ex.InnerException);						
			}         
		}					

		private void GridArchiveMain_ItemClick (object sender, AdapterView.ItemClickEventArgs e)
		{
			try
			{
				// The position maps straight to the adapter's list index.
				TetherWebAPI_GetArchiveMainList_Result itemArchiveMain = ((ArchiveMainListSource)gridArchiveMain.Adapter).GetItemAtPosition(e.Position);
				// Subscribers may open any entry; non-subscribers may open only entries with
				// ShowForUnsubscribe set and get the dialog for the rest.
				if (clsUserMetaData.IsSubscriped == true) 
				{						
					if (itemArchiveMain != null) 
					{					
						// ArchiveSub receives the entry's ID, display name and image URL under
						// these extra keys.
						Intent intent = new Intent (this, typeof(ArchiveSub));
						intent.PutExtra ("ArchiveMainID", itemArchiveMain.ArchiveMainList_ID);
						intent.PutExtra ("ArchiveMainDisplayName", itemArchiveMain.ArchiveMainList_DisplayName);
						intent.PutExtra ("ArchiveMainLogo", itemArchiveMain.ArchiveMainList_ImageURL);
						this.StartActivity (intent);
					}
				}
				else 
				{
					if (itemArchiveMain.ArchiveMainList_ShowForUnsubscribe == true) 
					{
						if (itemArchiveMain != null) 
						{					
							Intent intent = new Intent (this, typeof(ArchiveSub));
							intent.PutExtra ("ArchiveMainID", itemArchiveMain.ArchiveMainList_ID);
							intent.PutExtra ("ArchiveMainDisplayName", itemArchiveMain.ArchiveMainList_DisplayName);
							intent.PutExtra ("ArchiveMainLogo", itemArchiveMain.ArchiveMainList_ImageURL);
							this.StartActivity (intent);
						}
					}
					else 
					{
						dialogUnSubscripe.Show ();
					}
				}
			}		                      
			catch (Exception ex)
			{
				Insights.Report (ex);
				DataLogic.InsertError ("ArchiveMain","GridArchiveMain_ItemClick",ex.Message+"---"+ex.InnerException);						
			}     			
		}
				
		private void InitUnSubscribeDialog()
		{
			try
			{
				// The dialog width is 90% of the screen width, e.g. 1080 px gives 972 px, while
				// its height wraps the content.
				DisplayMetrics displayMetrics = Resources.DisplayMetrics;    				
				int width = displayMetrics.WidthPixels;

				LayoutInflater inflater = (LayoutInflater)GetSystemService (LayoutInflaterService);
				View view = inflater.Inflate (Resource.Layout.UnSubscribeDialog, null);

				dialogUnSubscripe = new Dialog (this,Resource.Style.CustomDialogTheme);
				dialogUnSubscripe.SetContentView (view);
				dialogUnSubscripe.SetCanceledOnTouchOutside (true);

				dialogUnSubscripe.Window.Attributes.Height = ViewGroup.LayoutParams.WrapContent;
				dialogUnSubscripe.Window.Attributes.Width = (int)(width * 0.9);

				TextView txtGoToBilling = view.FindViewById<TextView> (Resource.Id.txtGoToBilling);
				txtGoToBilling.Click += delegate 
				{		
					Intent billingIntent = new Intent (this, typeof(Billing.Billing));
					billingIntent.PutExtra("Type", "FirstBillingTetherSub");						
					// Billing is started for a result with request code 5 and Type set to
					// FirstBillingTetherSub.
					this.StartActivityForResult (billingIntent, 5);

					// dismiss the dialog once done 
					dialogUnSubscripe.Dismiss ();			
				};

				TextView txtCancelBilling = view.FindViewById<TextView> (Resource.Id.txtCancelBilling);
				txtCancelBilling.Click += delegate 
				{
					dialogUnSubscripe.Dismiss ();
				};

				TextView txtUnSubMainText = view.FindViewById<TextView> (Resource.Id.txtUnSubMainText);
				TextView txtUnSubSubText = view.FindViewById<TextView> (Resource.Id.txtUnSubSubText);
				if (clsUserMetaData.IsSubscriped == false) 
				{
					// Statuses "3", "10" and "20" get the verify-email text, a hidden billing link
					// and an OK button; status "2" gets the upgrade text; any other status keeps
					// the layout's default texts.
					if (clsStaticFunctions.UserSubscriptionStatus == "3" || clsStaticFunctions.UserSubscriptionStatus == "10" || clsStaticFunctions.UserSubscriptionStatus == "20") 
					{
						txtUnSubMainText.Text = "PLEASE VERIFY YOUR EMAIL TO";
						txtUnSubSubText.Text = "BEGIN 60 DAY FREE TRIAL. \r\n";
						txtGoToBilling.Visibility = ViewStates.Invisible;
						txtCancelBilling.Text = "OK";
					} 
					else if (clsStaticFunctions.UserSubscriptionStatus == "2") 
					{
						txtUnSubMainText.Text = "PLEASE UPGRADE TO PREMIUM VERSION NOW.\r\n";
						txtUnSubSubText.Text = "";
					}
				}
			}
			catch (Exception ex)
			{
				Insights.Report (ex);
				DataLogic.InsertError ("ArchiveMain","InitUnSubscribeDialog",ex.Message+"---"+ex.InnerException);						
			}
		}

		public void FillGrid()
		{
			try 
			{	
				List<TetherWebAPI_GetArchiveMainList_Result> lstArchiveMainList = null;

				// send the request off to the server 
				HttpResponseMessage response = DataLogic.GetArchiveMainList();

				// OK fills the grid; 500, 401 and 426 each show their own alert; 404 and any other
				// status do nothing.
				switch (response.StatusCode)
				{
				case HttpStatusCode.OK:
					// get the response 
					string result = response.Content.ReadAsStringAsync ().Result;

					lstArchiveMainList = JsonConvert.DeserializeObject<List<TetherWebAPI_GetArchiveMainList_Result>> (result);

					if(lstArchiveMainList != null && lstArchiveMainList.Count > 0)
					{
						gridArchiveMain.Adapter = new ArchiveMainListSource (this, lstArchiveMainList);
					}
					break;
				case HttpStatusCode.InternalServerError:
					clsStaticFunctions.DisplayAlertDialog (this, "Sorry!! Something went wrong!! Please try again later.");
					break;
				case HttpStatusCode.Unauthorized:
					clsStaticFunctions.DisplayAlertDialog (this, "Something isn't right !! Please login again.");
					break;
				case HttpStatusCode.UpgradeRequired:
					clsStaticFunctions.DisplayAlertDialog (this, "Please update your application to most recent version.");
					break;
				case HttpStatusCode.NotFound:
					break;
				}
			}
			catch (Exception ex)
			{
				Insights.Report (ex);
				DataLogic.InsertError ("ArchiveMain","FillGrid",ex.Message+"---"+ex.InnerException);						
				// Any exception, including JSON parse failures, also shows the generic alert.
				clsStaticFunctions.DisplayAlertDialog (this, "Sorry!! Something went wrong!! Please try again later.");
			}
		}

		protected override void OnDestroy ()
		{
			try 
			{
				base.OnDestroy ();
				Finish ();
				// Forces a garbage collection after the activity is torn down.
				GC.Collect ();
			}
			catch (Exception ex)
			{
				Insights.Report (ex);
				DataLogic.InsertError ("ArchiveMain","OnDestroy",ex.Message+"---"+ex.InnerException);						
			}
		}

		/// <summary>
		/// Adapter that sizes every tile from the screen width and keeps one built view per entry
		/// ID instead of recycling convertView.
		/// </summary>
		public class ArchiveMainListSource : BaseAdapter <TetherWebAPI_GetArchiveMainList_Result>
		{
			ArchiveMain main;
			List<TetherWebAPI_GetArchiveMainList_Result> lst;						
			int iItemSize;					
			int ScreenWidth;
			float ScreenWidthByDB;
			ImageLoader imageLoader;
			DisplayImageOptions options;
			FrameLayout.LayoutParams fl;
			AbsListView.LayoutParams abl;		
			GradientDrawable style;
			Android.Graphics.Drawables.ClipDrawable drawable;	
			/// <summary>
			/// Keyed by ArchiveMainList_ID and kept for the adapter's lifetime, so entries sharing
			/// an ID would share one view.
			/// </summary>
			Dictionary<int,View> dicArchive;

			public ArchiveMainListSource(ArchiveMain main,List<TetherWebAPI_GetArchiveMainList_Result> lstArchiveMainList)
			{
				try 
				{
					this.main=main;
					DisplayMetrics displayMetrics = main.Resources.DisplayMetrics;    	
					ScreenWidth = displayMetrics.WidthPixels;	
					// Screen width is converted to dp, 24 dp is removed, then it is converted back
					// and halved, e.g. 1080 px at density 3 gives 360 dp, then 336 dp, 1008 px and
					// tiles of 504 px.
					ScreenWidthByDB = ScreenWidth / clsStaticFunctions.fWindowDensity;					
					ScreenWidthByDB = ScreenWidthByDB - 24;
					iItemSize = (int)((ScreenWidthByDB * clsStaticFunctions.fWindowDensity) / 2);
					lst=lstArchiveMainList;
					imageLoader = ImageLoader.Instance;

					// The placeholder shows while loading; bitmaps are cached in memory and on
					// disk and drawn with a corner radius of half the tile, which makes them
					// circles.
					options = new DisplayImageOptions.Builder ().ShowImageOnLoading (Resource.Drawable.imageWaitImage)
						.CacheInMemory (true)
						.CacheOnDisk (true)						
						.Displayer (new RoundedBitmapDisplayer (iItemSize / 2))
						.Build ();

					fl = new FrameLayout.LayoutParams (iItemSize, iItemSize);				
					fl.Gravity = GravityFlags.CenterHorizontal;

					abl = new AbsListView.LayoutParams (iItemSize, iItemSize);				
								
					// The translucent black background (alpha 80) uses the same half-tile radius,
					// giving a circle behind each image.
					style = new GradientDrawable ();
					style.SetCornerRadius (iItemSize / 2);
					style.SetColor (Color.Argb (80, 0, 0, 0));
					dicArchive = new Dictionary<int,View> ();			
				}
				catch (Exception ex)
				{
					Insights.Report (ex);
					DataLogic.InsertError ("ArchiveMainListSource","ArchiveMainListSource Const.",ex.Message+"---"+ex.InnerException);						
				}
			}

			public override int Count 
			{
				get
				{
					return lst.Count;
				}
			}

			public override TetherWebAPI_GetArchiveMainList_Result this[int position]
			{
				get	
				{
					return lst[position];
				}
			}

			/// <summary>
			/// The ID is just the position, not the entry's ID.
			/// </summary>
			public override long GetItemId (int position)
			{
				return position;
			}	

			/// <summary>
			/// Same lookup as the indexer; the activity's click handler uses it after casting the
			/// adapter.
			/// </summary>
			public TetherWebAPI_GetArchiveMainList_Result GetItemAtPosition(int position)
			{
				return lst[position];
			}						

			public override View GetView (int position, View convertView, ViewGroup parent)
			{	
				try
				{				
					TetherWebAPI_GetArchiveMainList_Result itemArchiveMain = lst[position];
					View ctrlRow= convertView;		

					// A view built earlier for this entry ID is returned as is, so images load and
					// listeners are attached only once per entry.
					if (dicArchive.ContainsKey (itemArchiveMain.ArchiveMainList_ID)) 
					{						
						ctrlRow = dicArchive [itemArchiveMain.ArchiveMainList_ID];
					} 
					else 
					{								
						ctrlRow = LayoutInflater.From (main).Inflate (Resource.Layout.ArchiveListItem,null,false);

						FrameLayout flImg = ctrlRow.FindViewById<FrameLayout> (Resource.Id.flImg);
						// The outer frame takes the full tile size as a grid cell, while the inner
						// layout reuses the shared centered FrameLayout params.
						flImg.LayoutParameters = new AbsListView.LayoutParams (iItemSize, iItemSize);					
						flImg.Background = style;

						RelativeLayout rlImg = ctrlRow.FindViewById<RelativeLayout> (Resource.Id.rlImg);
						rlImg.LayoutParameters = fl;										
						// ClipDrawable levels run 0 to 10000, so 2800 shows 28% of the background;
						// the drawable field only keeps the last tile's drawable.
						drawable = (Android.Graphics.Drawables.ClipDrawable)rlImg.Background;	
						drawable.SetLevel (2800);											

						TextView txtTetherPicName=ctrlRow.FindViewById<TextView>(Resource.Id.txtTetherPicName);
						ImageView imgTetherPicOwner=ctrlRow.FindViewById<ImageView>(Resource.Id.imgTetherPicOwner);
														
						txtTetherPicName.Text=itemArchiveMain.ArchiveMainList_DisplayName;

						ProgressBar progressBar = (ProgressBar)ctrlRow.FindViewById(Resource.Id.progressBar);

						// Dropping the disk-cached copy stops the image from being read from disk,
						// though the memory cache can still supply it.
						UniversalImageLoader.Utils.DiskCacheUtils.RemoveFromCache (itemArchiveMain.ArchiveMainList_ImageURL, imageLoader.DiskCache);

						// Locked entries are grayed only for non-subscribers; the choice is fixed
						// when the view is first built.
						if (clsUserMetaData.IsSubscriped == false) 
						{
							if(itemArchiveMain.ArchiveMainList_ShowForUnsubscribe == false)
							{
								GrayStyle (imgTetherPicOwner);
							}
						}

						// The callback that receives a FailReason and the one that receives the
						// bitmap both hide the progress bar, the start callback resets it to 0 and
						// shows it, and the last one does nothing.
						imageLoader.DisplayImage (itemArchiveMain.ArchiveMainList_ImageURL, imgTetherPicOwner, options, new ImageLoadingListener
							(
								(string imageUri, View view, Bitmap loadedImage) =>
								{															
									progressBar.Visibility =ViewStates.Gone;
								},
								(string imageUri, View view) =>
								{
									progressBar.Progress =0;																	
									progressBar.Visibility =ViewStates.Visible;
								},
								(string imageUri, View view, FailReason failReason) =>
								{																							
									progressBar.Visibility =ViewStates.Gone;								
								},
								(string imageUri, View view) =>
								{
								}
							)
							,new ImageLoadingProgressListener(
								(string imageUri, View view, int current, int total) =>
								{
									// Progress is a rounded percentage, e.g. 512 of 2048 bytes
									// gives 25.
									progressBar.Progress =(int)Math.Round(100.0f * current / total);
								}));
										
						// Stored only after the view is fully set up, so a failure above leaves
						// nothing cached for this ID.
						dicArchive.Add (itemArchiveMain.ArchiveMainList_ID, ctrlRow);
					}			
																	
					return ctrlRow;
				}
				catch (Exception ex) 
				{
					Insights.Report (ex);
					DataLogic.InsertError ("ArchiveMainListSource","GetView",ex.Message+"---"+ex.InnerException);
					// On any failure the grid is given null for this position.
					return null;
				}
			}

			public static void GrayStyle(ImageView img)
			{			
				try
				{
					// The color filter changes only how the image is drawn; the loaded bitmap
					// itself keeps its colors.
					Android.Graphics.ColorMatrix cm = new Android.Graphics.ColorMatrix();
					cm.SetSaturation(0); //0 means grayscale
					Android.Graphics.ColorMatrixColorFilter f = new Android.Graphics.ColorMatrixColorFilter(cm);
					img.SetColorFilter(f);
				}
				catch (Exception ex)
				{
					Insights.Report (ex);
					DataLogic.InsertError ("ArchiveMainListSource","GrayStyle",ex.Message+"---"+ex.InnerException);							
				}
			}
		}	
	}
}
