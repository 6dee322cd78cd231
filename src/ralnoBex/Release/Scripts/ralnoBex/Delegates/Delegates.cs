namespace ralnoBex.Delegates {
	// Imported by the game (ReputationTutorial.cs); nothing in it is used.
}
