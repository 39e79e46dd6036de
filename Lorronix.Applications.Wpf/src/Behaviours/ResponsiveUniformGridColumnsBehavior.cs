/*
 * Sets a UniformGrid's column count from the available width divided by a minimum item width,
 * capped by MaxColumns. Changes to any of the three properties and every size change of the grid
 * all route into UpdateColumns. The width comes from AvailableWidth when it is a positive number,
 * otherwise from the grid's ActualWidth.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Lorronix.Applications.Wpf.Behaviours;

public class ResponsiveUniformGridColumnsBehavior : Behavior<UniformGrid>
{
    public static readonly DependencyProperty MinItemWidthProperty = DependencyProperty.Register(
        nameof(MinItemWidth),
        typeof(double),
        typeof(ResponsiveUniformGridColumnsBehavior),
        new PropertyMetadata(100d, OnLayoutPropertyChanged)
    );

    /// <summary>
    /// NaN by default, which makes UpdateColumns measure the grid's own ActualWidth instead.
    /// </summary>
    public static readonly DependencyProperty AvailableWidthProperty = DependencyProperty.Register(
        nameof(AvailableWidth),
        typeof(double),
        typeof(ResponsiveUniformGridColumnsBehavior),
        new PropertyMetadata(double.NaN, OnLayoutPropertyChanged)
    );

    /// <summary>
    /// Defaults to 1, so the grid stays single-column until this is raised.
    /// </summary>
    public static readonly DependencyProperty MaxColumnsProperty = DependencyProperty.Register(
        nameof(MaxColumns),
        typeof(int),
        typeof(ResponsiveUniformGridColumnsBehavior),
        new PropertyMetadata(1, OnLayoutPropertyChanged)
    );

    public double MinItemWidth
    {
        get => (double)GetValue(MinItemWidthProperty);
        set => SetValue(MinItemWidthProperty, value);
    }

    public double AvailableWidth
    {
        get => (double)GetValue(AvailableWidthProperty);
        set => SetValue(AvailableWidthProperty, value);
    }

    public int MaxColumns
    {
        get => (int)GetValue(MaxColumnsProperty);
        set => SetValue(MaxColumnsProperty, value);
    }

    protected override void OnAttached()
    {
        base.OnAttached();

        this.AssociatedObject.SizeChanged += OnAssociatedObjectSizeChanged;
        UpdateColumns();
    }

    protected override void OnDetaching()
    {
        this.AssociatedObject.SizeChanged -= OnAssociatedObjectSizeChanged;
        base.OnDetaching();
    }

    /// <summary>
    /// Property changes can arrive before the behavior is attached; UpdateColumns returns early
    /// while AssociatedObject is null.
    /// </summary>
    private static void OnLayoutPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is ResponsiveUniformGridColumnsBehavior behavior)
        {
            behavior.UpdateColumns();
        }
    }

    private void OnAssociatedObjectSizeChanged(object sender, SizeChangedEventArgs e)
    {
        UpdateColumns();
    }

    private void UpdateColumns()
    {
        if (this.AssociatedObject is null)
        {
            return;
        }

        // Zero or negative widths would make the division meaningless, so Columns is left as it
        // is.
        if (this.MinItemWidth <= 0)
        {
            return;
        }

        double availableWidth = this.AvailableWidth;
        if (double.IsNaN(availableWidth) || availableWidth <= 0)
        {
            availableWidth = this.AssociatedObject.ActualWidth;
        }

        // Before the first layout ActualWidth is 0, so nothing changes until a later SizeChanged
        // supplies a real width.
        if (double.IsNaN(availableWidth) || availableWidth <= 0)
        {
            return;
        }

        // Example: 350 wide with MinItemWidth 100 gives floor(3.5) = 3 columns; 50 wide gives
        // floor(0.5) = 0, which Math.Max raises to 1.
        int maxColumnsForWidth = Math.Max(1, (int)Math.Floor(availableWidth / this.MinItemWidth));
        // The cap runs after the floor of 1, so MaxColumns 2 turns 3 into 2, and a MaxColumns
        // below 1 reaches Columns unchanged.
        if (maxColumnsForWidth > this.MaxColumns)
        {
            maxColumnsForWidth = this.MaxColumns;
        }

        if (this.AssociatedObject.Columns != maxColumnsForWidth)
        {
            this.AssociatedObject.Columns = maxColumnsForWidth;
        }
    }
}
