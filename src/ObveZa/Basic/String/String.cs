namespace ObveZa.Basic.String {
}
