/*
 * Menu entry holding icons, a label, a page type and an observable notification count.
 */
namespace ObneRel.Models;

using System;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using ObneRel.Views;

/// <summary>
/// 画面遷移用アイテムクラス
/// </summary>
public partial class NavigationItem : ObservableObject
{
    /// <summary>選択中のアイコン</summary>
    public string? SelectedIcon { get; set; }

    /// <summary>非選択中のアイコン</summary>
    public string? UnselectedIcon { get; set; }

    /// <summary>表示名</summary>
    public string Name { get; set; } = string.Empty;

    /// <summary>画面</summary>
    public Type PageType { get; set; } = typeof(Page1_Worker);

    /// <summary>通知件数</summary>
    [ObservableProperty]
    private int? notification;

    private Page? _pageInstance;
    /// <summary>
    /// Created by reflection on first read and then reused, so a later change to PageType has no
    /// effect; the type needs a parameterless constructor and must derive from Page.
    /// </summary>
    public Page PageInstance => _pageInstance ??= (Page)Activator.CreateInstance(PageType)!;
}
