// The Unity engine stand-in: see README.
