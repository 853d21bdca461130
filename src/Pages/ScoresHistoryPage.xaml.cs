/*
 * Fills the list with saved score history and deletes the rows the user has ticked. The
 * constructor starts the load, and the load puts whatever DatabaseHelper.GetScoresHistoryAsync
 * returns into cvHistory. The delete handler checks the list's current ItemsSource and picks a
 * path from its type. An ObservableCollection is edited in place. Any other ScoreHistoryItem
 * sequence is replaced by a new ObservableCollection, so later deletes take the in-place path.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using Microsoft.Maui.Graphics;
using ClientCBTMobile.Services;
using ClientCBTMobile.Data;
using ClientCBTMobile.Models;

namespace ClientCBTMobile.Pages
{
    public partial class ScoresHistoryPage : ContentPage
    {
        public ScoresHistoryPage()
        {
            InitializeComponent();
            // LoadScores is async void and is not awaited, so the constructor returns before the
            // list fills, and a failure while loading is not caught here.
            LoadScores();
        }

        // Loads score data from the database.
        private async void LoadScores()
        {
            var scores = await DatabaseHelper.GetScoresHistoryAsync();
            cvHistory.ItemsSource = scores;
        }

        /// <summary>
        /// Deletes the selected score items.
        /// Handles both ObservableCollection and Enumerable sources.
        /// </summary>
        private async void DeleteSelected_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                var source = cvHistory.ItemsSource;
                // If ItemsSource is ObservableCollection (preferred for binding)
                if (source is ObservableCollection<ScoreHistoryItem> observable)
                {
                    // ToList takes a snapshot of the selection first, because removing from
                    // observable while a live Where query enumerates it would throw.
                    var toDelete = observable.Where(x => x.IsSelected).ToList();
                    if (!toDelete.Any())
                    {
                        await DisplayAlert("Delete", "No items selected.", "OK");
                        return;
                    }

                    bool conf = await DisplayAlert("Confirm", $"Delete {toDelete.Count} selected item(s)?", "Yes", "No");
                    if (!conf)
                        return;

                    // Each row is deleted from storage before it leaves the list. If a delete
                    // throws partway, the earlier rows stay deleted and the catch below reports
                    // the error.
                    foreach (var item in toDelete)
                    {
                        await ScoreService.DeleteScoreAsync(item.ScoreId);
                        observable.Remove(item);
                    }

                    await DisplayAlert("Delete", "Selected items deleted.", "OK");
                }
                else
                {
                    // If ItemsSource is a general IEnumerable (e.g. List or LINQ), builds a new ObservableCollection.
                    var items = source as IEnumerable<ScoreHistoryItem>;
                    if (items != null)
                    {
                        var toDelete = items.Where(x => x.IsSelected).ToList();
                        if (!toDelete.Any())
                        {
                            await DisplayAlert("Delete", "No items selected.", "OK");
                            return;
                        }

                        bool conf = await DisplayAlert("Confirm", $"Delete {toDelete.Count} selected item(s)?", "Yes", "No");
                        if (!conf)
                            return;

                        foreach (var item in toDelete)
                        {
                            await ScoreService.DeleteScoreAsync(item.ScoreId);
                        }

                        // Except keeps the items not equal to a selected one under
                        // ScoreHistoryItem's equality, so with 5 rows and 2 ticked, 3 remain.
                        var remaining = items.Except(toDelete).ToList();
                        cvHistory.ItemsSource = new ObservableCollection<ScoreHistoryItem>(remaining);
                        await DisplayAlert("Delete", "Selected items deleted.", "OK");
                    }
                    else
                    {
                        // This is reached when ItemsSource is null or holds some other element
                        // type.
                        await DisplayAlert("Delete", "Unable to determine list source.", "OK");
                    }
                }
            }
            catch (System.Exception ex)
            {
                await DisplayAlert("Error", "Failed to delete selected items: " + ex.Message, "OK");
            }
        }
    }
}
