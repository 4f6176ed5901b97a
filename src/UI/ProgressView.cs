/*
 * Overlay view that shows a running activity indicator over a fixed background colour.
 */
using Xamarin.Forms;

namespace Sources.UI
{
    public class ProgressView : Xamarin.Forms.ContentView
    {
        public ProgressView()
        {
            this.BackgroundColor = Xamarin.Forms.Color.FromHex("FFCCCCCC");
            // Every platform gets Color.Default, so the indicator keeps its platform default
            // colour and stays vertically centred.
            var progress = new Xamarin.Forms.ActivityIndicator() { Color = Xamarin.Forms.Device.OnPlatform(Color.Default, Color.Default, Color.Default), IsRunning = true, VerticalOptions = Xamarin.Forms.LayoutOptions.CenterAndExpand };

            Content = progress;
        }
    }
}
