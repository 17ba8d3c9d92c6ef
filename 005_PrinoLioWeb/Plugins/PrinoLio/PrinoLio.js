// PrinoLio! for Act! web: the script that the web plug-in (src/webplugin.cs) includes in Act! web's pages.
// PrinoLioSMSContact() is the "SMS Contact" menu item's call; closePopup() is called by Config.aspx after a save.

// Opens the send page for the current contact (the one kept in the user's session).
function PrinoLioSMSContact() {
    window.open('Send.aspx', 'PrinoLioSMS', 'width=520,height=560,resizable=yes');
}

function closePopup() {
    window.close();
}
