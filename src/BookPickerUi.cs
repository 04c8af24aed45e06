/*
 * Builds the shared layout of the small book-style dialogs: a one-column table with a title row,
 * the caller's rows and a closing row of apply and cancel buttons. Call Body first, Add for each
 * content row in order, and Actions last so the buttons land at the bottom.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
namespace UyghurEditPP{
///<summary>Kitab uslubi üchün kichik dialoglarning ortaq terkibi.</summary>
static class BookPickerUi{
/// <summary>
/// Width is fixed at 460 scaled pixels and the caller gives the height; KeyPreview lets the form
/// see Escape before the focused child, so Escape cancels from any field.
/// </summary>
public static TableLayoutPanel Body(PremiumDialog dialog,string title,bool rtl,int height){dialog.Text=title;dialog.ClientSize=new Size(Tema.Scale(460),Tema.Scale(height));dialog.RightToLeft=rtl?RightToLeft.Yes:RightToLeft.No;dialog.KeyPreview=true;dialog.KeyDown+=(s,e)=>{if(e.KeyCode==Keys.Escape){dialog.DialogResult=DialogResult.Cancel;dialog.Close();}};var body=new TableLayoutPanel{Dock=DockStyle.Fill,ColumnCount=1,Padding=new Padding(Tema.Scale(20)),BackColor=Tema.Qara1};body.ColumnStyles.Add(new ColumnStyle(SizeType.Percent,100));dialog.Controls.Add(body);Add(body,new Label{Text=title,Dock=DockStyle.Fill,ForeColor=Tema.Text,Font=new Font(Tema.UiFont,14F,FontStyle.Bold),TextAlign=ContentAlignment.MiddleLeft},42);return body;}
/// <summary>
/// A negative height makes a 100 percent row that takes the space the absolute rows leave, as the
/// preview's -1 does; RowCount++ yields the new row's index before growing the count.
/// </summary>
public static void Add(TableLayoutPanel body,Control control,int height){int row=body.RowCount++;body.RowStyles.Add(new RowStyle(height<0?SizeType.Percent:SizeType.Absolute,height<0?100:Tema.Scale(height)));control.Dock=DockStyle.Fill;control.Margin=new Padding(0,Tema.Scale(4),0,Tema.Scale(4));body.Controls.Add(control,0,row);}
/// <summary>
/// The flow runs opposite to the reading direction and apply is added first, so apply sits at the
/// far end of the row in either mode; it is returned so the caller can enable or disable it.
/// </summary>
public static PremiumKnopka Actions(TableLayoutPanel body,PremiumDialog dialog,Func<string,string> t,bool rtl,Action apply){var row=new FlowLayoutPanel{FlowDirection=rtl?FlowDirection.LeftToRight:FlowDirection.RightToLeft,RightToLeft=RightToLeft.No};var ok=new PremiumKnopka{Text=t("Qollinish"),Width=Tema.Scale(125),Height=Tema.Scale(34),Uslub=KnopkaUslubi.Kok,Font=dialog.Font,Ong=rtl,Margin=new Padding(3,0,3,0)};var cancel=new PremiumKnopka{Text=t("Bikar qilish"),Width=Tema.Scale(125),Height=Tema.Scale(34),Uslub=KnopkaUslubi.Chegra,Font=dialog.Font,Ong=rtl,Margin=new Padding(3,0,3,0)};ok.Click+=(s,e)=>apply();cancel.Click+=(s,e)=>{dialog.DialogResult=DialogResult.Cancel;dialog.Close();};row.Controls.Add(ok);row.Controls.Add(cancel);Add(body,row,45);return ok;}
public static NumericUpDown Number(decimal min,decimal max,decimal value,int width)=>new NumericUpDown{Minimum=min,Maximum=max,Value=value,Width=Tema.Scale(width),BackColor=Tema.Qara2,ForeColor=Tema.Text,BorderStyle=BorderStyle.None,TextAlign=HorizontalAlignment.Center,Margin=new Padding(Tema.Scale(8),Tema.Scale(8),Tema.Scale(8),0)};
}}
