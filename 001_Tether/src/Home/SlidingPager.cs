/*
 * Activity that stacks three search-result views in one FrameLayout and shows one of them at a
 * time. Each tab's click calls ShowPage with that tab's index. ShowPage makes the matching page
 * visible, hides the others and saves the index in clsStaticFunctions.iSlidingStrip, so the screen
 * reopens on the page last shown. The activity also stores itself in clsStaticFunctions.sliding.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace me.lanrovia.tether.Home
{
    //The search results: one page per source (YouTube, OnRadio, Dozzan), switched by the tabs above them.
    [Activity(Label = "Search")]
    public class SlidingPager : Activity
    {
        View[] pages;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            try
            {
                SetContentView(Resource.Layout.SlidingPager);
                this.RequestedOrientation = ScreenOrientation.Portrait;

                clsStaticFunctions.sliding = this;
                // The order here matches tabIDs, so index i names both the page and the tab at
                // position i.
                pages = new View[]
                {
                    new vwYouTubeSearch(this).view,
                    new vwOnRadioSearch(this).view,
                    new vwDozzanSearch(this).view
                };

                FrameLayout pagerContent = FindViewById<FrameLayout>(Resource.Id.pagerContent);
                foreach (View page in pages)
                {
                    pagerContent.AddView(page);
                }

                int[] tabIDs = { Resource.Id.tabYouTube, Resource.Id.tabOnRadio, Resource.Id.tabDozzan };
                for (int i = 0; i < tabIDs.Length; i++)
                {
                    // Copied on each pass so each handler keeps its own index; a C# for loop
                    // shares one variable across all passes.
                    int index = i;
                    FindViewById<TextView>(tabIDs[i]).Click += delegate { ShowPage(index); };
                }

                // An iSlidingStrip outside 0 to 2 leaves every page hidden until a tab is tapped.
                ShowPage(clsStaticFunctions.iSlidingStrip);
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("SlidingPager", "OnCreate", ex.Message + "---" + ex.InnerException);
            }
        }

        void ShowPage(int index)
        {
            clsStaticFunctions.iSlidingStrip = index;
            for (int i = 0; i < pages.Length; i++)
            {
                pages[i].Visibility = i == index ? ViewStates.Visible : ViewStates.Gone;
            }
        }
    }
}
