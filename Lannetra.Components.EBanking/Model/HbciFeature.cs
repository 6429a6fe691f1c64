/*
 * Defines the fixed catalogue of features whose support is checked for an account, each with a
 * display title and two segment codes. SupportedTransactionsViewModel builds one row per entry in
 * list order, so the order here is the order shown.
 */
using System;
using System.Collections.Generic;

namespace Lannetra.Components.EBanking.Model;

public class HbciFeature
{
    /// <summary>
    /// In each of the 20 entries, the bank code is the user code with its leading HK replaced by HI
    /// and an S appended, for example HKSAL and HISALS.
    /// </summary>
    public static readonly IReadOnlyList<HbciFeature> All =
    [
        new ("Abfragen des Kontostands", "HISALS", "HKSAL"),
        new ("Abholen der Kontoumsätze (MT 940)", "HIKAZS", "HKKAZ"),
        new ("Abholen der Kontoumsätze (camt)", "HICAZS", "HKCAZ"),
        new ("SEPA-Überweisung", "HICCSS", "HKCCS"),
        new ("SEPA-Sammelüberweisung", "HICCMS", "HKCCM"),
        new ("SEPA-Terminüberweisung einreichen", "HICSES", "HKCSE"),
        new ("SEPA-Echtzeitüberweisung einreichen", "HIIPZS", "HKIPZ"),
        new ("SEPA-Echtzeitsammelüberweisung einreichen", "HIIPMS", "HKIPM"),
        new ("SEPA-Echtzeitterminüberweisung einreichen", "HIIPES", "HKIPE"),
        new ("Namensabgleich (VOP) Opt-Out", "HIVOOS", "HKVOO"),
        new ("SEPA-Lastschrift einreichen", "HIDSES", "HKDSE"),
        new ("SEPA-COR1-Lastschrift einreichen", "HIDSCS", "HKDSC"),
        new ("SEPA-Firmenlastschrift einreichen", "HIBSES", "HKBSE"),
        new ("SEPA-Sammellastschrift einreichen", "HIDMES", "HKDME"),
        new ("SEPA-COR1-Sammellastschrift einreichen", "HIDMCS", "HKDMC"),
        new ("SEPA-Firmensammellastschrift einreichen", "HIBMES", "HKBME"),
        new ("Abholen des SEPA-Dauerauftragbestands", "HICDBS", "HKCDB"),
        new ("SEPA-Dauerauftrag einreichen", "HICDES", "HKCDE"),
        new ("SEPA-Dauerauftrag ändern", "HICDNS", "HKCDN"),
        new ("SEPA-Dauerauftrag löschen", "HICDLS", "HKCDL")
    ];

    /// <summary>
    /// Null arguments throw ArgumentNullException; empty strings are accepted as they are.
    /// </summary>
    public HbciFeature(string title, string bankSegment, string userSegment)
    {
        Title = title ?? throw new ArgumentNullException(nameof(title));

        BankSegment = bankSegment ?? throw new ArgumentNullException(nameof(bankSegment));
        UserSegment = userSegment ?? throw new ArgumentNullException(nameof(userSegment));
    }

    public string Title { get; }

    public string BankSegment { get; }

    public string UserSegment { get; }

    /// <summary>
    /// Joins the title and both codes with separators, for example Abfragen des Kontostands |
    /// Bank=HISALS | User=HKSAL.
    /// </summary>
    public override string ToString()
    {
        return Title + " | Bank=" + BankSegment + " | User=" + UserSegment;
    }
}
