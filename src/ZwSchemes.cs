/*
 * Picks a colour scheme from the host's "COLORSCHEME" setting, parsed as an index into a two-entry
 * array. The chosen entry is stored once, when the single shared instance is built.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ScreenMenuNet.Annotations;
using Colors = System.Windows.Media.Colors;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;

namespace ScreenMenuNet
{
    public sealed class ZwSchemes : INotifyPropertyChanged
    {
        public int ColorSchemeIndex
        {
            get
            {
                try
                {
                    // On any read or parse failure the index falls back to 1, the light scheme.
                    return int.Parse(ZwSoft.ZwApp.aced.GetEnv("COLORSCHEME"));
                }
                catch (Exception)
                {
                    return 1;
                }
            }
        }
        public ZwScheme CurrentScheme { get; }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Index 0 is dark and index 1 light; field initializers run before the constructor body,
        /// so this array exists when the scheme is chosen.
        /// </summary>
        public ZwScheme[] Schemes { get; } = new[]
        {
            new ZwScheme
            {
                BackgroundColor = (Color) ColorConverter.ConvertFromString("#313841"),
                ForegroundColor = Colors.White,
                PanelBackgroundColor = (Color) ColorConverter.ConvertFromString("#46566b")
            },
            new ZwScheme
            {
                BackgroundColor = Colors.White,
                ForegroundColor = Colors.Black,
                PanelBackgroundColor = Colors.White
            }
        };

        ZwSchemes()
        {
            // Only indexes 0 and 1 select an entry, and later setting changes are not picked up.
            CurrentScheme = Schemes[ColorSchemeIndex];
        }

        public static ZwSchemes Instance { get; } = new ZwSchemes();
    }
}
